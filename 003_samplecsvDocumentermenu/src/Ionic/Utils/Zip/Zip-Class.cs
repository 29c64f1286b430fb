/*
 * Declares the archive library's exception types, all derived from ZipException, and the EventArgs
 * classes that carry progress, save and extract details to event handlers. Each exception has the
 * usual message, inner-exception and serialization constructors. The event-args classes are
 * read-only from outside: their constructors are internal and their properties only get, apart
 * from the Cancel flag on progress events.
 */
using System;
using System.IO.Compression;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using Interop = System.Runtime.InteropServices;

namespace Ionic.Utils.Zip
{
    /// <summary>
    /// Base of the five other exceptions here, so catching ZipException also catches them;
    /// Serializable together with the protected constructor lets instances be serialized and
    /// restored.
    /// </summary>
    [Serializable]
    public class ZipException : Exception
    {
        public ZipException() { }
        public ZipException(string message) : base(message) { }
        public ZipException(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// Used by the runtime when an instance is deserialized; each subclass repeats it because
        /// constructors are not inherited.
        /// </summary>
        protected ZipException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext) { }
    }
    /// <summary>
    /// Adds nothing beyond its type, which lets a catch block single it out from other ZipException
    /// cases.
    /// </summary>
    [Serializable]
    public class BadPasswordException : ZipException
    {
        public BadPasswordException() { }
        public BadPasswordException(string message) : base(message) { }
        public BadPasswordException(string message, Exception innerException) : base(message, innerException) { }
        protected BadPasswordException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext) { }
    }
    /// <summary>
    /// Like the others, carries only its message and inner exception; the type is what sets it
    /// apart.
    /// </summary>
    [Serializable]
    public class BadReadException : ZipException
    {
        public BadReadException() { }
        public BadReadException(string message) : base(message) { }
        public BadReadException(string message, Exception innerException) : base(message, innerException) { }
        protected BadReadException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext) { }
    }
    [Serializable]
    public class BadCrcException : ZipException
    {
        public BadCrcException() { }
        public BadCrcException(string message) : base(message) { }
        public BadCrcException(string message, Exception innerException) : base(message, innerException) { }
        protected BadCrcException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext) { }
    }

    [Serializable]
    public class SfxGenerationException : ZipException
    {
        public SfxGenerationException() { }
        public SfxGenerationException(string message) : base(message) { }
        public SfxGenerationException(string message, Exception innerException) : base(message, innerException) { }
        protected SfxGenerationException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext) { }
    }

    [Serializable]
    public class BadStateException : ZipException
    {
        public BadStateException() { }
        public BadStateException(string message) : base(message) { }
        public BadStateException(string message, Exception innerException) : base(message, innerException) { }
        protected BadStateException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext) { }
    }
    /// <summary>
    /// Data common to progress events: the total number of entries, the name of the latest entry
    /// and a cancel request.
    /// </summary>
    public class ZipProgressEventArgs : EventArgs
    {
        private int _entriesTotal;
        private bool _cancel;
        private string _nameOfLatestEntry;
        /// <summary>
        /// internal, so only code in this assembly creates these arguments; handlers read them and
        /// may set Cancel.
        /// </summary>
        internal ZipProgressEventArgs(int entriesTotal, string lastEntry)
        {
            _entriesTotal = entriesTotal;
            _nameOfLatestEntry = lastEntry;
        }
        public int EntriesTotal
        {
            get { return _entriesTotal; }
        }
        public string NameOfLatestEntry
        {
            get { return _nameOfLatestEntry; }
        }
        public bool Cancel
        {
            get { return _cancel; }
            // The new value is ORed with the old, so once any handler sets Cancel to true, later
            // assignments of false leave it true.
            set { _cancel = _cancel || value; }
        }
    }

    /// <summary>
    /// Adds the count of entries saved so far to the progress data.
    /// </summary>
    public class SaveProgressEventArgs : ZipProgressEventArgs
    {
        private int _entriesSaved;
        internal SaveProgressEventArgs(int entriesTotal, int entriesSaved, string lastEntry) : base(entriesTotal, lastEntry) { _entriesSaved = entriesSaved; }
        public int EntriesSaved
        {
            get { return _entriesSaved; }
        }
    }

    /// <summary>
    /// Adds the extracted count, the target location and whether existing files may be overwritten,
    /// all fixed at construction.
    /// </summary>
    public class ExtractProgressEventArgs : ZipProgressEventArgs
    {
        private int _entriesExtracted;
        private bool _overwrite;
        private string _target;
        internal ExtractProgressEventArgs(int entriesTotal, int entriesExtracted, string lastEntry, string extractLocation, bool wantOverwrite) : base(entriesTotal, lastEntry)
        {
            _entriesExtracted = entriesExtracted;
            _overwrite = wantOverwrite;
            _target = extractLocation;
        }

        public int EntriesExtracted
        {
            get { return _entriesExtracted; }
        }

        public bool Overwrite
        {
            get { return _overwrite; }
        }

        public string ExtractLocation
        {
            get { return _target; }
        }
    }

    /// <summary>
    /// Names the archive for a save event and carries no progress counts.
    /// </summary>
    public class SaveEventArgs : EventArgs
    {
        private string _name;
        internal SaveEventArgs(string archiveName) { _name = archiveName; }
        public string ArchiveName
        {
            get { return _name; }
        }
    }

    /// <summary>
    /// Extract-event data: archive name, target location and the overwrite choice, without entry
    /// counts.
    /// </summary>
    public class ExtractEventArgs : EventArgs
    {
        private string _name;
        private string _target;
        private bool _overwrite;
        internal ExtractEventArgs(string archiveName, string extractLocation, bool wantOverwrite)
        {
            _name = archiveName;
            _target = extractLocation;
            _overwrite = wantOverwrite;
        }

        public string ArchiveName
        {
            get { return _name; }
        }

        public string ExtractLocation
        {
            get { return _target; }
        }

        public bool Overwrite
        {
            get { return _overwrite; }
        }
    }
}
