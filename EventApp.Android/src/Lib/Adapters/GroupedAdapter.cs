using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;

namespace EventApp.Android.Lib.Adapters
{
    /// <summary>
    /// List adapter for a list of groups (Grouping&lt;string, object&gt;): each group shows as a header
    /// row (an AndroidListHeader in row_header) followed by its items. An item gets the row layout
    /// listed for its type in ItemTemplates, else the list's item template.
    /// </summary>
    public class GroupedAdapter : MvxAdapter
    {
        List<object> rows = new List<object>();

        public GroupedAdapter(Context context, IMvxAndroidBindingContext bindingContext) : base(context, bindingContext)
        {
        }

        public Dictionary<Type, int> ItemTemplates { get; } = new Dictionary<Type, int>();

        public override IEnumerable ItemsSource
        {
            get { return base.ItemsSource; }
            set
            {
                rows = new List<object>();
                foreach (IGrouping<string, object> group in value ?? new object[0])
                {
                    rows.Add(new AndroidListHeader { Title = group.Key });
                    rows.AddRange(group);
                }
                base.ItemsSource = value;
            }
        }

        public override int Count
        {
            get { return rows.Count; }
        }

        public override object GetRawItem(int position)
        {
            return rows[position];
        }

        protected override View GetBindableView(View convertView, object dataContext)
        {
            int templateId;
            if (dataContext is AndroidListHeader)
                templateId = Resource.Layout.row_header;
            else if (dataContext == null || !ItemTemplates.TryGetValue(dataContext.GetType(), out templateId))
                templateId = ItemTemplateId;

            return GetBindableView(convertView, dataContext, templateId);
        }
    }
}
