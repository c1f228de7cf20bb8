/*
 * Attaches a name and a locale to a class or field; the locale is "*" when omitted.
 */
using System;

namespace ElveZo.Libraries
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Field)]
	public class NameAttribute : Attribute
	{
		public string Name { get; set; }
		public string Locale { get; set; }

		public NameAttribute(string name, string locale = "*")
		{
			Name = name;
			Locale = locale;
		}
	}
}
