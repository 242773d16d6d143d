/*
 * Acts as both the MvvmCross text provider builder and the text provider itself. LoadResources
 * reads one embedded JSON text file per view model for a locale. GetText falls back to the
 * "Shared" texts when a view model has no entry of its own.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using MvvmCross.Localization;
using MvvmCross.Plugins.JsonLocalization;
using System.Linq;

namespace EventApp.Core.Lib.Utils
{
    public class TextProviderBuilder : MvxContentJsonDictionaryTextProvider, IMvxTextProviderBuilder
    {
        public TextProviderBuilder() : base(true)
        {
        }

        public void LoadResources(string locale)
        {
            // Types whose full name contains "EventApp.Core.Lib." are skipped, so ArtistViewModel
            // and the other item view models here get no file of their own. ToDictionary throws if
            // two exported types share a name.
            var viewModels = GetType().GetTypeInfo().Assembly.ExportedTypes.Where(t => t.Name.EndsWith("ViewModel"))
                                      .Where(t => !t.FullName.Contains("EventApp.Core.Lib.")).ToDictionary(t => t.Name, t => t.Name);
            viewModels.Remove("BaseViewModel");

            viewModels.Add("Shared", "Shared");

            var assembly = typeof(MainViewModel).GetTypeInfo().Assembly;

            foreach (var viewModel in viewModels)
            {
                try
                {
                    var embeddedTextSource = string.Format("{0}.{1}.{2}.json", "EventApp", locale, viewModel.Key);
                    var content = String.Empty;
                    // For a missing resource GetManifestResourceStream returns null and the
                    // StreamReader throws. The empty catch then skips that view model, leaving its
                    // keys to the Shared fallback.
                    using (var jsonStream = new StreamReader(assembly.GetManifestResourceStream(embeddedTextSource)))
                        content = jsonStream.ReadToEnd();
                    LoadJsonFromText("EventApp", viewModel.Key, content);
                }
                catch (Exception)
                { }
            }
        }


        public override string GetText(string namespaceKey, string typeKey, string name)
        {
            var returnValue = base.GetText(namespaceKey, typeKey, name);

            // A result ending in "|" plus the key name counts as not found. For example, a missing
            // Title under a view model key is looked up again under the "Shared" type key with the
            // same namespace.
            if (returnValue.EndsWith("|" + name, StringComparison.OrdinalIgnoreCase))
                return base.GetText(namespaceKey, "Shared", name);

            return returnValue;
        }

        public IMvxTextProvider TextProvider
        {
            get { return this; }
        }
    }
}
