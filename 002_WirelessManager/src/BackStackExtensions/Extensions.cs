using System;
using System.Windows.Navigation;
using System.Windows;
using System.Linq;

namespace BackStackExtensions
{
    public static class Extensions
    {
        /// <summary>
        /// Removes all pages from the back stack
        /// </summary>
        /// <param name="service"></param>
        public static void Clear(this NavigationService service)
        {
            //nothing to clear when the back stack is empty
            if (service.BackStack.Count() == 0)
                return;
            // Passing the oldest entry's Uri with an exact match walks back to it and removes
            // everything above it, so the oldest page becomes current with an empty back stack.
            ClearToPage(service, GetFirstPage(service), false);
        }

        /// <summary>
        /// Gets first navigated to page
        /// </summary>
        /// <param name="service"></param>
        /// <returns>Last page in back stack or actual page if back stack is empty</returns>
        public static Uri GetFirstPage(this NavigationService service)
        {
            if (service.BackStack.Count() == 0)
                return service.Source;
            // BackStack lists the most recent entry first, so Last() is the oldest page.
            return service.BackStack.Last().Source;
        }

        /// <summary>
        /// Tries to find the page in back stack to go to, and clears the entries above them
        /// </summary>
        /// <param name="service"></param>
        /// <param name="uri"></param>
        /// <param name="allowPartialMatch">Uri could be pagename or pagename plus some parameters(guid,another pagename)</param>
        /// <returns>True if back stack contained the uri</returns>
        public static bool TryClearToPage(this NavigationService service, Uri uri, bool allowPartialMatch)
        {
            var list = service.BackStack.ToList();
            // Scans from the oldest entry toward the newest, so when a Uri occurs more than once
            // the deepest occurrence wins.
            for (int i = list.Count - 1; i >= 0;i--)
            {
                var j = list[i];
                // && binds tighter than ||, so an exact Uri match is accepted even when
                // allowPartialMatch is false.
                if (allowPartialMatch && j.Source.ToString().StartsWith(uri.ToString()) || j.Source == uri)
                {
                    // Entry i is reached after removing the i newer entries above it, after which
                    // GoBack lands on it.
                    for (int k = 0; k < i; k++)
                    {
                        service.RemoveBackEntry();
                    }
                    service.GoBack();
                    return true;
                }
            }
            //target page is the actual page
            if (allowPartialMatch && service.Source.ToString().StartsWith(uri.ToString()) || service.Source == uri)
            {
                // The current page already matches, so nothing is removed and no navigation
                // happens.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Behaves like GoBack, but it removes entries from back stack until it reaches the page with specified uri
        /// </summary>
        /// <param name="service"></param>
        /// <param name="uri"></param>
        /// <param name="allowPartialMatch">Uri could be pagename or pagename plus some parameters(guid,another pagename)</param>
        public static void ClearToPage(this NavigationService service, Uri uri, bool allowPartialMatch)
        {
            if (TryClearToPage(service, uri, allowPartialMatch))
                return;
            // Clear relies on this never throwing, since its target comes from the back stack
            // itself.
            throw new InvalidOperationException(uri+" is not on the stack");
        }


        /// <summary>
        /// Removes all pages from back stack and navigates to specified uri
        /// </summary>
        /// <param name="service"></param>
        /// <param name="newFirstUri"></param>
        public static void Reset(this NavigationService service, Uri newFirstUri)
        {
            NavigatedEventHandler handler = null;
            handler = (sender, args) =>
            {
                // The handler unsubscribes itself so it runs for this one navigation only.
                service.Navigated -= handler;
                // Counted after the navigation completes, so the page being left is on the stack
                // and is removed too.
                int count = service.BackStack.Count();
                for (int i = 0; i < count; i++)
                {
                    service.RemoveBackEntry();
                }
            };
            service.Navigated += handler;
            service.Navigate(newFirstUri);
        }

        /// <summary>
        /// Removes the last page in back stack and navigates to new uri
        /// </summary>
        /// <param name="service"></param>
        /// <param name="uri"></param>
        public static void Replace(this NavigationService service, Uri uri)
        {
            NavigatedEventHandler handler = null;
            handler = (sender, args) =>
            {
                service.Navigated -= handler;
                // Runs after the new page is shown, so the removed entry is the page navigated
                // away from, not an older one.
                service.RemoveBackEntry();
            };
            service.Navigated += handler;
            service.Navigate(uri);
        }

        /// <summary>
        /// Returns whether the specified uri exists in back stack or is the current page
        /// </summary>
        /// <param name="service"></param>
        /// <param name="uri"></param>
        /// <param name="allowPartialMatch">Uri could be pagename or pagename plus some parameters(guid,another pagename)</param>
        /// <returns></returns>
        public static bool Contains(this NavigationService service, Uri uri, bool allowPartialMatch)
        {
            // The current page is checked first, then the back stack.
            if(allowPartialMatch && service.Source.ToString().StartsWith(uri.ToString()) || service.Source==uri)
            {
                return true;
            }
            foreach (var j in service.BackStack)
            {
                if (allowPartialMatch && j.Source.ToString().StartsWith(uri.ToString()) || j.Source == uri)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
