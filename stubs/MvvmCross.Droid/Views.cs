// Stands in for MvvmCross 4.x's Android Support views: the AppCompat activity that loads its view model
// from its intent and binds the layouts that it sets (MvvmCross.Droid.Support.V7.AppCompat), the fragment
// with its view model and binding context, and the pager adapter that makes each page's fragment with its
// view model and keeps it (MvvmCross.Droid.Support.V4).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V7.App;
using Android.Views;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Views;
using MvvmCross.Platform;

namespace MvvmCross.Droid.Support.V7.AppCompat
{
	public class MvxAppCompatActivity : AppCompatActivity, IMvxAndroidView, IMvxBindingContextOwner
	{
		IMvxViewModel viewModel;

		public MvxAppCompatActivity()
		{
			BindingContext = new MvxAndroidBindingContext(this, null);
		}

		public IMvxBindingContext BindingContext { get; set; }

		public IMvxViewModel ViewModel
		{
			get => viewModel;
			set
			{
				viewModel = value;
				BindingContext.DataContext = value;
			}
		}

		/// <summary>The view model comes first, from the request in the intent.</summary>
		protected override void OnCreate(Bundle bundle)
		{
			ViewModel = ViewModel ?? MvxAndroidViewPresenter.LoadViewModel(Intent);
			base.OnCreate(bundle);
		}

		public override void SetContentView(int layoutResID) => SetContentView(this.BindingInflate(layoutResID, null));
	}
}

namespace MvvmCross.Droid.Support.V4
{
	public class MvxFragment : Fragment, IMvxBindingContextOwner
	{
		IMvxViewModel viewModel;

		public MvxFragment()
		{
			BindingContext = new MvxAndroidBindingContext(null, null);
		}

		public IMvxBindingContext BindingContext { get; set; }

		public IMvxViewModel ViewModel
		{
			get => viewModel;
			set
			{
				viewModel = value;
				if (BindingContext != null)
					BindingContext.DataContext = value;
			}
		}

		/// <summary>Layouts are inflated in the activity that the fragment is attached to.</summary>
		public override void OnAttach(Context context)
		{
			base.OnAttach(context);
			if (BindingContext is MvxAndroidBindingContext binding)
				binding.Context = context;
		}
	}

	/// <summary>One page per fragment info; each page's fragment is made once, with its view model
	/// loaded, and kept (with its view) when the page leaves the pager's window.</summary>
	public class MvxCachingFragmentStatePagerAdapter : PagerAdapter
	{
		readonly FragmentManager fragmentManager;
		readonly List<FragmentInfo> fragments;
		readonly Fragment[] made;
		FragmentTransaction transaction;

		public MvxCachingFragmentStatePagerAdapter(Context context, FragmentManager fragmentManager, List<FragmentInfo> fragments)
		{
			this.fragmentManager = fragmentManager;
			this.fragments = fragments;
			made = new Fragment[fragments.Count];
		}

		public override int Count => fragments.Count;

		public Fragment GetItem(int position, Fragment.SavedState fragmentSavedState = null)
		{
			if (made[position] == null)
			{
				var info = fragments[position];
				var fragment = (Fragment)Activator.CreateInstance(info.FragmentType);
				if (fragment is MvxFragment mvxFragment)
					mvxFragment.ViewModel = Mvx.Resolve<IMvxViewModelLoader>().LoadViewModel(new MvxViewModelRequest(info.ViewModelType, null, null));
				made[position] = fragment;
			}
			return made[position];
		}

		public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
		{
			var fragment = GetItem(position);
			if (!fragment.IsAdded)
				(transaction ??= fragmentManager.BeginTransaction()).Add(container.Id, fragment);
			return fragment;
		}

		public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
		{
		}

		public override void FinishUpdate(ViewGroup container)
		{
			transaction?.CommitNow();
			transaction = null;
		}

		public override bool IsViewFromObject(View view, Java.Lang.Object @object) => ((Fragment)@object).View == view;

		public override Java.Lang.ICharSequence GetPageTitleFormatted(int position) => new Java.Lang.String(fragments[position].Title);

		public class FragmentInfo
		{
			public FragmentInfo(string title, Type fragmentType, Type viewModelType)
			{
				Title = title;
				FragmentType = fragmentType;
				ViewModelType = viewModelType;
			}

			public string Title { get; }

			public Type FragmentType { get; }

			public Type ViewModelType { get; }
		}
	}
}
