using System;
using System.Collections.Generic;
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using SybeDex.DAL;

namespace SybeDex.Droid.Screens.Base
{
    /// <summary>
    /// Base of the tab pages that show one list: the layout's feedList, or its placeHolderLayout
    /// with "no_data" when there is nothing to show. Both stay hidden until the data has loaded.
    /// </summary>
    public class ListPage : LinearLayout
    {
        public ListView List;
        public Activity ParentActivity;
        private readonly LinearLayout noData;

        public ListPage(Activity context, int layout = Resource.Layout.FeedListLayout) : base(context)
        {
            this.ParentActivity = context;
            LayoutInflater.From(context).Inflate(layout, this);

            List = this.FindViewById<ListView>(Resource.Id.feedList);
            noData = this.FindViewById<LinearLayout>(Resource.Id.placeHolderLayout);
            var textView = noData.FindViewById<TextView>(Resource.Id.placeHolderText);
            textView.Text = "no_data".Translate().ToUpper();
            textView.SetTypeface(App.Medium, TypefaceStyle.Normal);
            List.Visibility = ViewStates.Gone;
            noData.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Shows the loaded list through the adapter made by createAdapter, or the placeholder when
        /// the list is empty or the load failed. The adapters here need a non-empty list.
        /// </summary>
        protected void Load<T>(AppResult<List<T>> result, Func<List<T>, IListAdapter> createAdapter)
        {
            result.OnSuccess((data) =>
            {
                if (data != null && data.Count > 0)
                    ShowList(createAdapter(data));
                else
                    ShowEmpty();
            });
            result.OnError((e) => ShowEmpty());
        }

        /// <summary>
        /// May be called from any thread; the views change on the UI thread.
        /// </summary>
        protected void ShowList(IListAdapter adapter)
        {
            ParentActivity.RunOnUiThread(() =>
            {
                List.Adapter = adapter;
                List.Visibility = ViewStates.Visible;
                noData.Visibility = ViewStates.Gone;
            });
        }

        protected void ShowEmpty()
        {
            ParentActivity.RunOnUiThread(() =>
            {
                List.Visibility = ViewStates.Gone;
                noData.Visibility = ViewStates.Visible;
            });
        }
    }
}
