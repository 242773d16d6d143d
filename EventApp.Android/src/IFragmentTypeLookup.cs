/*
 * Maps a view-model type to the fragment type that displays it.
 */
using System;


namespace EventApp.Android
{
    public interface IFragmentTypeLookup
    {
        bool TryGetFragmentType(Type viewModelType, out Type fragmentType);
    }
}
