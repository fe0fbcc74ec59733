/*
 * Base view model for a searchable, sortable list held either flat or in named groups. Items keeps
 * the source collection in one object field, which is read as UngroupedItems or GroupedItems
 * depending on its actual type, while SearchedItems holds what the view shows. Assigning Items or
 * Filter, or calling PerformSearch, recomputes SearchedItems on a background task. Items are
 * filtered by the subclass's IncludeItem or by the Filter, then sorted by OrderBy through the
 * overridable GetOrderBy methods. A newer search cancels the result of an older one.
 */
using Common.Models;
using Common.Utilities;
using Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Common.ViewModels
{
	public abstract class ViewModelSearchable<T> : ViewModelBase
	{
		/// <summary>
		/// A named group of items that binds directly as one section of a grouped list.
		/// </summary>
		public class ItemGroup : ObservableCollection<T>
		{
			public string Name { get; set; }
			public ItemGroup() { }
			public ItemGroup(IEnumerable<T> list) {
				foreach (var item in list)
					this.Add(item);
			}
		}

		/// <summary>
		/// Each view returns null when Items holds the other shape, because the as cast fails.
		/// </summary>
		public ObservableCollection<T> UngroupedItems { get { return Items as ObservableCollection<T>; } set { Items = value; } }
		public ObservableCollection<ItemGroup> GroupedItems { get { return Items as ObservableCollection<ItemGroup>; } set { Items = value; } }
		bool _GroupItems;
		public bool GroupItems { get { return _GroupItems; } set { _GroupItems = value; OnPropertyChanged("GroupItems"); } }

		/// <summary>
		/// Counts the shown items, summing across groups; for example, groups of 2 and 3 give 5.
		/// Any other content gives 0.
		/// </summary>
		public int GetItemCount()
		{
			if (SearchedItems is ObservableCollection<T>)
				return (SearchedItems as ObservableCollection<T>).Count;
			if (SearchedItems is ObservableCollection<ItemGroup>)
				return (SearchedItems as ObservableCollection<ItemGroup>).Sum(x => x.Count);
			return 0;
		}

		object _Items;
		public object Items { get { return _Items; }

			set
			{
				_Items = value;
				// When search text or a filter is active, the background search recomputes
				// SearchedItems. Otherwise grouped items are shown as given, and flat items go
				// through the filter-and-sort path synchronously.
				if (!UpdateSearch())
				{
					if (GroupItems)
					{
						SearchedItems = _Items;
					}
					else
					{
						var items = GetFilteredAndSortedItems(UngroupedItems, lastSearchString);
						SearchedItems = new ObservableCollection<T>(items);
					}
				}
			}
			
		}


		/// <summary>
		/// When set, it is inserted unfiltered and unsorted at the front of each filtered list,
		/// including every group, which keeps groups from becoming empty. It is also placed at the
		/// front of the unsearched flat list.
		/// </summary>
		public T DeselectableItem { get; set; }

		/// <summary>
		/// Only flat lists are edited; in grouped mode, only the change notification is raised.
		/// </summary>
		public void RemoveItem(T item)
		{
			if (!GroupItems)
			{
				(SearchedItems as ObservableCollection<T>)?.Remove(item);
				UngroupedItems?.Remove(item);
			}
			OnPropertyChanged("SearchedItems");
		}

		object _SearchedItems;
		public object SearchedItems { get { return _SearchedItems; } set { _SearchedItems = value; OnPropertyChanged("SearchedItems"); } }

		IItemFilter<T> _Filter;
		public IItemFilter<T> Filter { get { return _Filter; } set { _Filter = value;
				// A filter supplies its own sort order before the search reruns. Setting the
				// filter to null still reruns the search but keeps the current order.
				if (_Filter != null) OrderBy = _Filter.GetSortOrder();
				UpdateFilter();
			} }


		void UpdateFilter()
		{
			PerformSearch(lastSearchString);
		}

		bool UpdateSearch()
		{
			// Returns whether a search was started, so callers can skip their own synchronous
			// refresh.
			if (!string.IsNullOrEmpty(lastSearchString) || Filter != null)
			{
				PerformSearch(lastSearchString);
				return true;
			}
			return false;
		}
		CancellationTokenSource lastCancelSource;
		string lastSearchString;
		protected abstract bool IncludeItem(string searchString, T item);

		protected SortDirection OrderDirection { get; set; }

		[Obsolete("use CalbedexUtilities.ContainsWords")]
		protected bool ContainsWords(string searchString, string haystack)
		{
			var words = searchString?.Split(null);
			if (words == null) return true;
			return words.All(haystack.Contains);
		}

		public void PerformFilter()
		{
			PerformSearch(lastSearchString);
		}
		public void UpdateSort()
		{
			// Groups are re-sorted in place, so the source groups change too, and empty groups are
			// left out of the shown collection.
			if (GroupItems)
			{
				var groups = new ObservableCollection<ItemGroup>();
				foreach (var group in GroupedItems)
				{
					var items = SortItems(group).ToList();
					if (items.Any())
					{
						group.Clear();
						foreach (var item in items)
							group.Add(item);
						groups.Add(group);
					}
				}
				if (UpdateSearch()) return;
				SearchedItems = groups;
			}
			else
			{
				if (UpdateSearch()) return;
				var items = SortItems(UngroupedItems) ?? new List<T>();
				SearchedItems = new ObservableCollection<T>(items);
			}

		}

		public void PerformSearch(string searchString)
		{
			// When the source for the current mode is missing, this returns before the text is
			// remembered.
			if (GroupItems && GroupedItems == null || !GroupItems && UngroupedItems == null) return;
			
			lastSearchString = searchString;
			
			if (searchString == null) searchString = "";

			// Cancelling the old token makes an older run that has not yet reached its check
			// discard its result.
			lastCancelSource?.Cancel();

			// Lower-cased once, so IncludeItem always receives lower-case text.
			string search = searchString.ToLower();
			lastCancelSource = new CancellationTokenSource();
			var token = lastCancelSource.Token;
			Task.Run(() => {
				// With no text and no filter, flat items are only sorted, and grouped items are
				// shown unchanged.
				if (search =="" && Filter == null)
				{
					if (DeselectableItem != null && Items is ObservableCollection<T>)
					{
						var itemList = SortItems(Items as ObservableCollection<T>).ToList();
						itemList.Insert(0, DeselectableItem);
						if (token.IsCancellationRequested) return;
						SearchedItems = new ObservableCollection<T>(itemList);
					}
					else if (Items is ObservableCollection<T>)
					{
						var sortedList = SortItems(UngroupedItems).ToList();
						if (token.IsCancellationRequested) return;
						SearchedItems = new ObservableCollection<T>(sortedList);
					}
					else if (!token.IsCancellationRequested) SearchedItems = Items;
				}
				else if (GroupItems)
				{
					var groups = new ObservableCollection<ItemGroup>();
					foreach (var group in GroupedItems)
					{
						var items = GetFilteredAndSortedItems(group, search);
						if (items.Any())
						{
							// Results go into new groups, so the source groups stay intact; a null
							// group name becomes empty.
							var newGroup = new ItemGroup() { Name = group.Name ?? "" };
							foreach (var item in items)
								newGroup.Add(item);
							groups.Add(newGroup);
						}
					}
					if (token.IsCancellationRequested) return;
					SearchedItems = groups;
				}
				else
				{
					var items = GetFilteredAndSortedItems(UngroupedItems, search);
					if (token.IsCancellationRequested) return;
					SearchedItems = new ObservableCollection<T>(items);
				}
			}, lastCancelSource.Token).ContinueWith(Common.Utilities.CalbedexUtil.ReportError, TaskContinuationOptions.OnlyOnFaulted);
		}

		IEnumerable<T> GetFilteredAndSortedItems(ObservableCollection<T> list, string search)
		{
			if (list == null) return new List<T>();
			// When a filter is set, it replaces the text search completely, and the search string
			// is ignored.
			var filtered = Filter == null ? list.Where(item => search == "" || IncludeItem(search, item)).ToList()
				: list.Where(item => Filter.IncludeItem(item)).ToList();
			var sorted = SortItems(filtered);
			if (DeselectableItem != null) {
				var newList = sorted.ToList();
				newList.Insert(0, DeselectableItem);
				return newList;
			} else return sorted; 
		}

		/// <summary>
		/// Sort types not listed fall back to string order, and Deadline ignores OrderDirection.
		/// </summary>
		IEnumerable<T> SortItems(IEnumerable<T> input)
		{
			var orderAscending = OrderDirection == SortDirection.Ascending;
			switch (OrderBy)
			{
				case SortType.NaturalString:
					return (orderAscending ? input.OrderBy(GetOrderByString, new Utilities.NaturalStringComparer()) : input.OrderByDescending((GetOrderByString), new Utilities.NaturalStringComparer()));
				case SortType.Integer:
					return (orderAscending ? input.OrderBy(GetOrderByInteger) : input.OrderByDescending((GetOrderByInteger)));
				case SortType.Double:
					return (orderAscending ? input.OrderBy(GetOrderByDouble) : input.OrderByDescending((GetOrderByDouble)));
				case SortType.Date:
					return OrderByDate(input, orderAscending);
				case SortType.String:
					return (orderAscending ? input.OrderBy(GetOrderByString) : input.OrderByDescending((GetOrderByString)));
				case SortType.Deadline:
				{
					return OrderByDeadline(input);
				}
				case SortType.None: return input;
				default:
					return (orderAscending ? input.OrderBy(GetOrderByString) : input.OrderByDescending((GetOrderByString)));
			}
		}

		IEnumerable<T> OrderByDate(IEnumerable<T> searched, bool orderAscending)
		{
			// Undated items keep their input order and go after the dated ones in either
			// direction. For example, ascending dates 3, null, 1 give 1, 3, null.
			if (searched == null || !searched.Any()) return searched;
			var withDate = searched.Where(d => GetOrderByDate(d).HasValue);
			var withoutDate = searched.Where(d => !GetOrderByDate(d).HasValue);
			var sorted = (orderAscending ? withDate.OrderBy(GetOrderByDate).ToList() : withDate.OrderByDescending(GetOrderByDate).ToList());
			sorted.AddRange(withoutDate);
			return sorted;
		}

		IEnumerable<T> OrderByDeadline(IEnumerable<T> searched)
		{
			if (searched == null || !searched.Any()) return searched;
			// Items with a deadline come first, earliest first; the rest follow, newest-created
			// first.
			var withDeadline = searched.Where(d => GetOrderByDeadline(d).Deadline!=null);
			var noDeadline = searched.Where(d=>GetOrderByDeadline(d).Deadline==null);
			var sortedList = withDeadline.OrderBy(d => GetOrderByDeadline(d).Deadline).ToList();
			sortedList.AddRange(noDeadline.OrderByDescending(d=>GetOrderByDeadline(d).Created));
			return sortedList;
		}

		public void SetCollectionFromList(IEnumerable<T> list)
		{
			// GroupItems is set before the collection because the Items setter reads it to choose
			// how to refresh SearchedItems.
			GroupItems = false;
			UngroupedItems = list == null ? new ObservableCollection<T>() : new ObservableCollection<T>(list);
		}
		public void SetCollectionFromList(IEnumerable<ItemGroup> list)
		{
			GroupItems = true;
			GroupedItems = list == null ? new ObservableCollection<ItemGroup>() : new ObservableCollection<ItemGroup>(list);
		}
		/// <summary>
		/// The defaults return constants or the current time, so sorting does little until a
		/// subclass overrides them.
		/// </summary>
		protected virtual string GetOrderByString(T item) { return ""; }
		protected virtual double GetOrderByDouble(T item) { return 0; }
		protected virtual DateTime? GetOrderByDate(T item) { return DateTime.Now; }
		protected virtual int GetOrderByInteger(T item) { return 0; }
		protected virtual (DateTime? Deadline, DateTime Created) GetOrderByDeadline(T item) { return (DateTime.Now, DateTime.Now); }

		/// <summary>
		/// With the default empty string key, this keeps items in input order, because OrderBy is a
		/// stable sort.
		/// </summary>
		public SortType OrderBy { get; set; } = SortType.String;

		public void UpdateNoDataWithDefaultBehaviour(Caching.ICache cache, string emptyListText = "No data", string emptyListDetail = "", bool requiresInternet = true)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
                // A grouped list counts as empty when every group is empty. The shared method then
                // runs with local loading counted as busy.
                NoData = GroupItems ? GroupedItems == null || !GroupedItems.Any(i => i.Any()) : UngroupedItems == null || !UngroupedItems.Any();
				UpdateNoData(cache, true, emptyListText, emptyListDetail, requiresInternet);
			} );
		}

		protected ViewModelSearchable()
		{
		}
	}
}
