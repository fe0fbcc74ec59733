/*
 * View model for a searchable selection list of ListItem values, built on ViewModelSearchable. It
 * supplies the search filter, which matches words against an item's name, detail and search
 * string, and the sort key, which prefers an item's explicit order string over its name.
 */
using System;
using System.Collections.Generic;
using Common.Controls;
using Common.Extensions;
using Common.Models;
using Common.Utilities;
using Xamarin.Forms;

namespace Common.ViewModels
{
	public class SelectItemViewModel : ViewModelSearchable<ListItem>
    {
		private bool _ShowButton;
		public bool ShowButton
		{
			get { return _ShowButton; }
			set
			{
				_ShowButton = value;
				OnPropertyChanged("ShowButton");
			}
		}

        /// <summary>
        /// Builds from grouped items and keeps the default sort type.
        /// </summary>
        public SelectItemViewModel(IEnumerable<ItemGroup> items)
        {
            SetCollectionFromList (items);
        }

        /// <summary>
        /// The sort type is set before the collection so the items are sorted with it from the
        /// start.
        /// </summary>
        public SelectItemViewModel(IEnumerable<ListItem> items, SortType orderBy = SortType.String)
        {
            OrderBy = orderBy;
            SetCollectionFromList(items);
		}

		/// <summary>
		/// Leaves the collection empty for callers that fill it later.
		/// </summary>
		public SelectItemViewModel()
		{
		}

        /// <summary>
        /// Re-sorts only when the sort type actually changes.
        /// </summary>
        public void SetOrderBy(SortType value) {
            if (OrderBy == value) {
                return;
            }
            OrderBy = value;
            UpdateSort ();
        }

        /// <summary>
        /// Null items are never included in search results.
        /// </summary>
        protected override bool IncludeItem(string searchString, ListItem item)
        {
            if (item == null) 
            {
                return false;
            }
            // The search string is matched against the name, the detail and the extra search
            // string together.
            return CalbedexUtil.ContainsWords(searchString, item.Name, item.Detail, item.SearchString);
        }

        /// <summary>
        /// Null items sort with an empty key.
        /// </summary>
        protected override string GetOrderByString(ListItem item)
        {
            if (item == null) 
            {
                return string.Empty;
            }
            // An explicit order string wins; whitespace-only values fall back to the name.
            if (!string.IsNullOrWhiteSpace(item.OrderByString)) 
            {
                return item.OrderByString;
            }
            return item.Name;
        }
	}
}
