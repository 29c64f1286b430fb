/*
 * Application exception that prefixes its message with the class name.
 */
using System;
namespace AlmeTo
{
	internal class eDocuToolDataBinderException : System.ApplicationException
	{
		public eDocuToolDataBinderException(string msg)
			: base("eDocuToolDataBinderException : " + msg)
		{
		}
	}
}
