// Stands in for MvvmCross 4.x's bound Android views (MvvmCross.Binding.Droid.Views): the list view whose
// adapter shows each item of its ItemsSource in an item template bound to that item and runs its ItemClick
// command with the item tapped, the list item view, and the image view that shows an image by URL.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Droid.BindingContext;

namespace MvvmCross.Binding.Droid.Views
{
	/// <summary>A list view with an MvxAdapter; the item template comes from local:MvxItemTemplate.</summary>
	public class MvxListView : ListView
	{
		public MvxListView(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
			Adapter = new MvxAdapter(context) { ItemTemplateId = attrs?.GetAttributeResourceValue(MvxAndroidBindingContext.ResAuto, "MvxItemTemplate", 0) ?? 0 };
			base.ItemClick += (sender, e) =>
			{
				var item = (Adapter as MvxAdapter)?.GetRawItem(e.Position);
				if (ItemClick != null && ItemClick.CanExecute(item))
					ItemClick.Execute(item);
			};
		}

		public IEnumerable ItemsSource
		{
			get => (Adapter as MvxAdapter)?.ItemsSource;
			set
			{
				if (Adapter is MvxAdapter adapter)
					adapter.ItemsSource = value;
			}
		}

		public new ICommand ItemClick { get; set; }

		/// <summary>A new adapter takes over the items, and the item template unless it has one, of the
		/// adapter before it.</summary>
		public override IListAdapter Adapter
		{
			get => base.Adapter;
			set
			{
				if (value is MvxAdapter adapter && base.Adapter is MvxAdapter old)
				{
					if (adapter.ItemTemplateId == 0)
						adapter.ItemTemplateId = old.ItemTemplateId;
					adapter.ItemsSource = old.ItemsSource;
				}
				base.Adapter = value;
			}
		}
	}

	/// <summary>Shows each item in the item template (GetBindableView picks another per item if it
	/// likes), reusing an item view of the same template.</summary>
	public class MvxAdapter : BaseAdapter
	{
		IEnumerable itemsSource;
		List<object> items = new List<object>();

		public MvxAdapter(Context context)
			: this(context, null)
		{
		}

		public MvxAdapter(Context context, IMvxAndroidBindingContext bindingContext)
		{
			Context = context;
			BindingContext = bindingContext;
		}

		protected Context Context { get; }

		protected IMvxAndroidBindingContext BindingContext { get; }

		public int ItemTemplateId { get; set; }

		public virtual IEnumerable ItemsSource
		{
			get => itemsSource;
			set
			{
				itemsSource = value;
				items = value?.Cast<object>().ToList() ?? new List<object>();
				NotifyDataSetChanged();
			}
		}

		public override int Count => items.Count;

		public virtual object GetRawItem(int position) => items[position];

		public override Java.Lang.Object GetItem(int position) => null;

		public override long GetItemId(int position) => position;

		public override View GetView(int position, View convertView, ViewGroup parent) => GetBindableView(convertView, GetRawItem(position));

		protected virtual View GetBindableView(View convertView, object dataContext) => GetBindableView(convertView, dataContext, ItemTemplateId);

		protected virtual View GetBindableView(View convertView, object dataContext, int templateId)
		{
			if (convertView is MvxListItemView itemView && itemView.TemplateId == templateId)
			{
				itemView.DataContext = dataContext;
				return itemView;
			}
			return new MvxListItemView(Context, templateId, dataContext);
		}
	}

	/// <summary>One list item: its template, inflated and bound to the item.</summary>
	public class MvxListItemView : FrameLayout
	{
		readonly MvxAndroidBindingContext bindingContext;

		public MvxListItemView(Context context, int templateId, object dataContext)
			: base(context)
		{
			TemplateId = templateId;
			bindingContext = new MvxAndroidBindingContext(context, dataContext);
			if (templateId != 0)
				bindingContext.BindingInflate(templateId, this);
		}

		public int TemplateId { get; }

		public object DataContext
		{
			get => bindingContext.DataContext;
			set => bindingContext.DataContext = value;
		}
	}

	/// <summary>Shows the image at ImageUrl (the device records the URL; nothing is downloaded).</summary>
	public class MvxImageView : ImageView
	{
		string imageUrl;

		public MvxImageView(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}

		public string ImageUrl
		{
			get => imageUrl;
			set
			{
				imageUrl = value;
				SetImageURI(string.IsNullOrEmpty(value) ? null : Android.Net.Uri.Parse(value));
			}
		}
	}
}
