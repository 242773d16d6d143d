/*
 * Resolves Java class names under com/tortevio to managed types. RegisterPackages gives
 * TypeManager the prefix and its converter. The converter builds its mapping table on first call,
 * and Lookup turns the mapped name into a Type.
 */
using System;

namespace Java.Interop
{
	internal class __TypeRegistrations {

		static string[] package_com_tortevio_mappings;

		public static void RegisterPackages ()
		{
			// Registers a lookup converter for Java types under the com/tortevio package prefix.
			TypeManager.RegisterPackages (
					new string[] {
						"com/tortevio",
					},
					new Converter<string, Type>[] {
						lookup_com_tortevio_package,
					});
		}

		static Type Lookup (string[] mappings, string javaType)
		{
			string managedType = TypeManager.LookupTypeMapping (mappings, javaType);
			// Java names with no mapping yield null instead of an exception.
			if (managedType == null)
				return null;
			return Type.GetType (managedType);
		}

		static Type lookup_com_tortevio_package (string klass)
		{
			if (package_com_tortevio_mappings == null) {
				package_com_tortevio_mappings = new string[] {
					"com/tortevio/OtpView:Tortevio.OtpView",
				};
			}

			return Lookup (package_com_tortevio_mappings, klass);
		}
	}
}
