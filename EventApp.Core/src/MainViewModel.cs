/*
 * Backs the tabbed main screen: it maps the event's sections to one view model each and exposes
 * their types and titles as parallel lists. The view model list is built once on first read, and
 * the other two lists follow its order, so index i in each list refers to the same tab.
 */
using System;
using System.Collections.Generic;
using MvvmCross.Core.ViewModels;

using EventApp.Core.Views;
using MvvmCross.Localization;

namespace EventApp.Core
{
    public class MainViewModel : BaseViewModel
    {
        private List<BaseViewModel> _subViewModels;
        private List<string> _subViewModelTitles;

        public MvxCommand PersonalCommand { get; set; }

        /// <summary>
        /// An empty analytics name means OnStart tracks no view for this screen.
        /// </summary>
        public MainViewModel() : base("")
        {
            // Setting Title here skips the localized Title lookup the base class would otherwise
            // do.
            Title = Event.Title;
            PersonalCommand = new MvxCommand(HandlePersonalCommand);
        }

        public List<BaseViewModel> SubViewModels
        {
            get
            {
                if (_subViewModels == null)
                {
                    _subViewModels = new List<BaseViewModel>();

                    // Sections without a view model are skipped, so there can be fewer tabs than
                    // sections. For example, Home, an unmapped section and Info give two tabs.
                    foreach (var eventSection in Event.EventSections)
                    {
                        var viewModelForSection = GetViewModelForSection(eventSection);
                        if (viewModelForSection != null)
                        {
                            _subViewModels.Add(viewModelForSection);
                        }
                    }
                }
                return _subViewModels;
            }
        }

        public List<Type> SubViewModelTypes
        {
            get
            {
                // This list is rebuilt on each read, but from the cached view models, so its order
                // stays the same.
                var result = new List<Type>();
                foreach (var viewModel in SubViewModels)
                {
                    result.Add(viewModel.GetType());
                }
                return result;
            }
        }

        public List<string> SubViewModelTitles
        {
            get
            {
                if (_subViewModelTitles == null)
                {
                    _subViewModelTitles = new List<string>();
                    foreach (var viewModel in SubViewModels)
                    {
                        // Each title comes from the sub view model's Title, which the base class
                        // looks up by that view model's type name.
                        _subViewModelTitles.Add(viewModel.Title);
                    }
                }
                return _subViewModelTitles;
            }
        }

        public BaseViewModel GetViewModelForSection(EventSection section)
        {
            switch (section)
            {
                case EventSection.Home:
                    return new HomeViewModel();

                case EventSection.Info:
                    return new InfoViewModel();

                case EventSection.Artists:
                    return new ArtistsViewModel();

                case EventSection.Program:
                    return new ProgramViewModel();

                case EventSection.Teams:
                    return new TeamsViewModel();

                default:
                    return null;
            }
        }

        void HandlePersonalCommand()
        {
            ShowViewModel<PersonalViewModel>();
        }
    }
}
