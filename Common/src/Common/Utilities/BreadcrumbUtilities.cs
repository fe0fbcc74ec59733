/*
 * Builds a text trail of the pages currently open and stores it in app settings as
 * BreadcrumbsString. The parameterless UpdateBreadcrumb walks the main page's navigation and modal
 * stacks, and the overloads collect each page's ToString into a shared static list. That list is
 * then joined into the stored string. For a tabbed main page, the list is rebuilt for each
 * navigation tab and one titled section per tab is written.
 */
using Common.Controls;
using Common.DependencyServices;
using Common.Extensions;
using Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Common.Utilities
{
    public class BreadcrumbUtilities
    {
        #region *** Breadcrumbs ***

        public static string BreadcrumbsString { get => AppSettings.GetString("BreadcrumbsString"); set => AppSettings.SetString("BreadcrumbsString", value); }
        /// <summary>
        /// Shared scratch list. It is replaced before each stack walk, so entries from an earlier
        /// walk do not carry over.
        /// </summary>
        static List<string> breadcrumb = new List<string>();

        public static void PushBreadcrumb(Page page)
        {
            // Navigation pages are containers, so they are skipped; their contents are reached
            // through their stacks. A null page adds a null entry.
            if (page is NavigationPage) return;

            var s = page?.ToString();
            breadcrumb.Add(s);
        }

        public static void UpdateBreadcrumb(Page page)
        {
            PushBreadcrumb(page);
        }


        public static void UpdateBreadcrumb(IReadOnlyList<Page> pages, bool includeNavigation = false)
        {
            foreach (var page in pages)
            {
                UpdateBreadcrumb(page);

                // With includeNavigation, each page's own navigation stack is walked as well, one
                // level deep only. This is how pages pushed inside a modal are reached.
                if (includeNavigation) UpdateBreadcrumb(page.Navigation.NavigationStack);
            }
        }


        public static void UpdateBreadcrumb()
        {
            try
            {
                var main = Application.Current.MainPage;

                if (main is ExtendedTabbedPage)
                {
                    var tabbed = main as ExtendedTabbedPage;
                    var tabWisedList = new List<Tuple<string, string>>();// Title, BreadCrumb
                    foreach (var child in tabbed.Children)
                        if (child is NavigationPage)
                        {
                            breadcrumb = new List<string>();
                            UpdateBreadcrumb(child.Navigation.NavigationStack);
                            var active = tabbed.CurrentPage == child;
                            // we add the modal stack only if this is the active tab
                            if (active)
                                UpdateBreadcrumb(child.Navigation.ModalStack, true);

                            var desc = CalbedexUtil.Join("\n", breadcrumb);
                            var activeSuffix = active ? " [ACTIVE TAB]" : "";
                            var title = child.Title + activeSuffix;
                            tabWisedList.Add(new Tuple<string, string>(title, desc));
                        }

                    var generatedOutput = "";
                    foreach (var tuple in tabWisedList)
                    {
                        // Example: tabs A (active) and B produce a divider, "### A [ACTIVE TAB]:"
                        // and A's trail, then a divider, "### B:" and B's trail.
                        generatedOutput += "\n----------------\n\n";
                        generatedOutput += "### " + tuple.Item1 + ":\n";
                        generatedOutput += tuple.Item2;
                    }

                    BreadcrumbsString = generatedOutput;
                }
                else if (main is NavigationPage)
                {
                    breadcrumb = new List<string>();
                    UpdateBreadcrumb(Application.Current.MainPage.Navigation.NavigationStack);
                    UpdateBreadcrumb(Application.Current.MainPage.Navigation.ModalStack, true);
                    BreadcrumbsString = CalbedexUtil.Join("\n", breadcrumb);
                }
            }
            catch (Exception ex) { CalbedexUtil.ReportError(ex); }
        }
        #endregion
    }
}
