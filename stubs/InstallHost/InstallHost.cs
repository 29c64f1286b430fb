// Stand-in for the installutil host program. Mono's installutil rejects "/dir=...", never sets
// an installer's Context and calls Install for "/u", so this plain host does only what the
// installer classes need: load the assembly, give every [RunInstaller(true)] class a Context
// holding the /key=value arguments, and call Install, or Uninstall with /u.
// Usage: mono InstallHost.exe [/u] /dir=<folder>/ <assembly.dll>
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Reflection;

static class InstallHost
{
    static int Main(string[] args)
    {
        bool uninstall = false;
        string assemblyPath = null;
        InstallContext context = new InstallContext();
        foreach (string arg in args)
        {
            if (arg == "/u" || arg == "/uninstall") uninstall = true;
            else if (arg.StartsWith("/") && arg.Contains("=")) context.Parameters[arg.Substring(1, arg.IndexOf('=') - 1)] = arg.Substring(arg.IndexOf('=') + 1);
            else assemblyPath = arg;
        }
        if (assemblyPath == null)
        {
            Console.Error.WriteLine("usage: InstallHost.exe [/u] /dir=<folder>/ <assembly.dll>");
            return 2;
        }
        try
        {
            foreach (Type t in Assembly.LoadFrom(assemblyPath).GetTypes())
            {
                RunInstallerAttribute run = (RunInstallerAttribute)Attribute.GetCustomAttribute(t, typeof(RunInstallerAttribute));
                if (!t.IsSubclassOf(typeof(Installer)) || run == null || !run.RunInstaller) continue;
                Installer installer = (Installer)Activator.CreateInstance(t);
                installer.Context = context;
                if (uninstall) installer.Uninstall(null);
                else installer.Install(new Hashtable());
                Console.WriteLine((uninstall ? "Uninstalled: " : "Installed: ") + t.FullName);
            }
            return 0;
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine(ex.Message);
            return 1;
        }
    }
}
