// Stand-in for MvvmCross 4.x localization (MvvmCross.Localization) and the JSON localization plugin
// (MvvmCross.Plugins.JsonLocalization): texts looked up by namespace, type and name.
using System.Collections.Generic;
using System.Text.Json;
using MvvmCross.Platform;

namespace MvvmCross.Localization
{
    public interface IMvxTextProvider
    {
        string GetText(string namespaceKey, string typeKey, string name);
    }

    public interface IMvxLanguageBinder
    {
        string GetText(string entryKey);
        string GetText(string entryKey, params object[] args);
    }

    /// <summary>Reads texts of one namespace and type from the registered IMvxTextProvider.</summary>
    public class MvxLanguageBinder : IMvxLanguageBinder
    {
        readonly string _namespaceName;
        readonly string _typeName;

        public MvxLanguageBinder(string namespaceName, string typeName)
        {
            _namespaceName = namespaceName;
            _typeName = typeName;
        }

        public virtual string GetText(string entryKey)
        {
            return Mvx.Resolve<IMvxTextProvider>().GetText(_namespaceName, _typeName, entryKey);
        }

        /// <summary>The text, with the arguments filled in by string.Format.</summary>
        public virtual string GetText(string entryKey, params object[] args)
        {
            return string.Format(GetText(entryKey), args);
        }
    }
}

namespace MvvmCross.Plugins.JsonLocalization
{
    using MvvmCross.Localization;

    public interface IMvxTextProviderBuilder
    {
        IMvxTextProvider TextProvider { get; }
        void LoadResources(string whichLocalization);
    }

    /// <summary>Texts loaded from flat JSON objects ({"Key": "Text"}), one object per namespace and type.</summary>
    public class MvxContentJsonDictionaryTextProvider : IMvxTextProvider
    {
        readonly bool _maskErrors;
        readonly Dictionary<string, string> _entries = new Dictionary<string, string>();

        public MvxContentJsonDictionaryTextProvider(bool maskErrors = true)
        {
            _maskErrors = maskErrors;
        }

        public void LoadJsonFromText(string namespaceKey, string typeKey, string rawJson)
        {
            var entries = JsonSerializer.Deserialize<Dictionary<string, string>>(rawJson);
            lock (_entries)
                foreach (var entry in entries)
                    _entries[Key(namespaceKey, typeKey, entry.Key)] = entry.Value;
        }

        /// <summary>A missing text gives "namespace|type|name" when errors are masked, else throws.</summary>
        public virtual string GetText(string namespaceKey, string typeKey, string name)
        {
            var key = Key(namespaceKey, typeKey, name);
            lock (_entries)
                if (_entries.TryGetValue(key, out var text))
                    return text;
            if (_maskErrors)
                return key;
            throw new KeyNotFoundException("No text for " + key);
        }

        static string Key(string namespaceKey, string typeKey, string name)
        {
            return namespaceKey + "|" + typeKey + "|" + name;
        }
    }
}
