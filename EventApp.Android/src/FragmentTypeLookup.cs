/*
 * Pairs view models with fragments by name. At construction it scans its own assembly for concrete
 * MvxFragment types ending in "View" and keys them by their stripped name. A lookup strips the
 * view model's name the same way, so HomeViewModel finds HomeView under the key "Home".
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using EventApp.Core;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platform.IoC;

namespace EventApp.Android
{
	/// <summary>
	/// Lookup the corresponding fragment for a given ViewModel in the <code>ViewModelLoader</code>
	/// </summary>
	public class FragmentTypeLookup : IFragmentTypeLookup
	{
		public readonly IDictionary<string, System.Type> _fragmentLookup = new Dictionary<string, System.Type>();

		public FragmentTypeLookup()
		{
			// ToDictionary throws if two fragment types strip to the same key, so fragment names
			// must stay unique once the trailing "View" is removed.
			_fragmentLookup = GetType ().Assembly.ExceptionSafeGetTypes ()
				.Where(type => !type.IsAbstract && !type.IsInterface && typeof(MvxFragment).IsAssignableFrom(type) && type.Name.EndsWith("View", StringComparison.Ordinal))
				.ToDictionary(GetStrippedName);
		}

		public bool TryGetFragmentType(Type viewModelType, out Type fragmentType)
		{
			var viewModelTypeName = GetStrippedName(viewModelType);

			if (_fragmentLookup.ContainsKey(viewModelTypeName) == false)
			{
				fragmentType = null;
				return false;
			}

			fragmentType = _fragmentLookup[viewModelTypeName];
			return true;
		}

		private string GetStrippedName(Type type)
		{
			// Every "ViewModel" is removed wherever it occurs, then only a trailing "View" is
			// removed. For example, "HomeViewModel" becomes "Home" in the first step and
			// "HomeView" becomes "Home" in the second, while "ViewPager" keeps its name because
			// "View" is not at its end.
			string result = type.Name.Replace("ViewModel", "");

			var index = result.LastIndexOf("View", StringComparison.Ordinal);
			// The index must equal Length - 4, meaning "View" is exactly the last four characters.
			if (index >= 0 && index == result.Length - 4) 
			{
				result = result.Remove (index, 4);
			}

			return result;
		}
	}
}
