/*
 * Shows the conference's social feed in a list sorted either newest first or by most likes, lets
 * the user toggle a like, and opens the posting page. getFeeds fetches into feeds. Every path that
 * fills the list (the sort tabs, a reload, a successful like) sets it to a sorted copy of feeds
 * chosen by sortingType, so the picked order survives reloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Newtonsoft.Json;

namespace MultiEventsApp
{
    public partial class BQSocialFeedPage : BQParentPage
    {

        /// <summary>
        /// Either "Recent" or "Popular"; anything but "Popular" sorts by date.
        /// </summary>
        private string sortingType = "Recent";
        /// <summary>
        /// False makes getFeeds show the spinner and hide the sort bar until the fetch ends.
        /// OnAppearing does not reset it, so after the first load a return to the page reloads
        /// without the spinner.
        /// </summary>
        private bool isLoaded = false;
        // Counts the loads; only the latest one keeps the 30-minute reload going, and leaving the
        // page ends it.
        private int loadCount = 0;
        /// <summary>
        /// Unsorted result of the last fetch, null until the first one completes; the list always
        /// shows a sorted ToList copy of it.
        /// </summary>
        public ObservableCollection<BQSocialFeed> feeds { get; set; }

        public BQSocialFeedPage()
        {
           
            InitializeComponent();
            btn.Clicked += OnbtnClicked;
            // getFeeds is async void and returns at its first await, so IsRefreshing is cleared at
            // once; resetting isLoaded lets the spinner show the fetch instead.
            lstView.RefreshCommand = new Command(() =>
            {
                isLoaded = false;
                getFeeds();
                lstView.IsRefreshing = false;
            });

            //Recents
            var tapGestureRecognizerRecent = new TapGestureRecognizer();
            // Thickens and colours the Recent bar, thins and greys the Popular one, then re-sorts
            // the loaded feeds newest first without fetching.
            tapGestureRecognizerRecent.Tapped += (s, e) => {
                // handle the tap
                sortingType = "Recent";
                lstView.IsRefreshing = true;
                stackLayoutRecentBottom.HeightRequest = 4;
                stackLayoutPopularBottom.HeightRequest = 1;
                stackLayoutRecentBottom.BackgroundColor = Color.FromHex("#FF6600");
                stackLayoutPopularBottom.BackgroundColor = Color.FromHex("#3c3c3c");
                lstView.ItemsSource = feeds.OrderByDescending(x => x.date).ToList();
 
                lstView.EndRefresh();
            };
            stackLayoutRecent.GestureRecognizers.Add(tapGestureRecognizerRecent);

            //Populars
            var tapGestureRecognizerPopular = new TapGestureRecognizer();
            tapGestureRecognizerPopular.Tapped += (s, e) => {
                // handle the tap
                sortingType = "Popular";
                lstView.IsRefreshing = true;
                stackLayoutPopularBottom.HeightRequest = 4;
                stackLayoutRecentBottom.HeightRequest = 1;
                stackLayoutRecentBottom.BackgroundColor = Color.FromHex("#3c3c3c");
                stackLayoutPopularBottom.BackgroundColor = Color.FromHex("#FF6600");
                lstView.ItemsSource = feeds.OrderByDescending(x => x.likes_count).ToList();
                lstView.EndRefresh();
            };
            stackLayoutPopular.GestureRecognizers.Add(tapGestureRecognizerPopular);
          
        }

        /// <summary>
        /// Each completed load schedules one 30-minute timer that fires once (the callback returns
        /// false) and then calls getFeeds again, which schedules the next one. OnAppearing and
        /// pull-to-refresh also call this method; only the latest call's timer reloads.
        /// </summary>
        public async void getFeeds()
        {
            // Ticket for this load. OnDisappearing and every later load bump loadCount, so this
            // load's timer then does nothing: after load 3, a pull-to-refresh makes load 4, and
            // load 3's timer sees 3 != 4 and skips.
            int load = ++loadCount;
            if (!isLoaded)
            {
                this.activityIndicaor.IsVisible = true;
                this.stackLayoutFilter.IsVisible = false;
            }
            // Callers resume here while the fetch runs; the code below runs once it completes.
            feeds = await App.ParseApiManagerObject.getSocialFeed(Constants.Parse_ConferenceID);

            if (sortingType == "Popular")
            {
                lstView.ItemsSource = feeds.OrderByDescending(x => x.likes_count).ToList();
            }
            else
            {
                lstView.ItemsSource = feeds.OrderByDescending(x => x.date).ToList();
            }            
            this.activityIndicaor.IsVisible = false;
            this.stackLayoutFilter.IsVisible = true;
            isLoaded = true;

            Device.StartTimer(TimeSpan.FromMinutes(30), () =>
            {
                if (load == loadCount)
                {
                    isLoaded = false;
                    getFeeds();
                }
                return false;
            });
        }

        /// <summary>
        /// Labels how long ago dt was against local now, checking from years down. Years and months
        /// round any remainder up: 400 days is 1 year with 35 left, so "2 years ago"; 45 days gives
        /// "2 months ago". From 1 to 30 days the count is exact, and below a day the hour, minute
        /// or second part is used.
        /// </summary>
        public static string TimeAgo(DateTime dt)
        {
            var span = DateTime.Now - dt;
            // Exactly 365 days is not over 365, so it falls to months: 365/30 is 12 with 5 left,
            // giving "13 months ago".
            if (span.Days > 365)
            {
                int years = (span.Days / 365);
                if (span.Days % 365 != 0)
                    years += 1;
                return String.Format("{0} {1} ago",
                years, years == 1 ? "year" : "years");
            }
            if (span.Days > 30)
            {
                int months = (span.Days / 30);
                if (span.Days % 30 != 0)
                    months += 1;
                return String.Format("{0} {1} ago",
                months, months == 1 ? "month" : "months");
            }
            if (span.Days > 0)
                return String.Format("{0} {1} ago",
                span.Days, span.Days == 1 ? "day" : "days");
            if (span.Hours > 0)
                return String.Format("{0} {1} ago",
                span.Hours, span.Hours == 1 ? "hr" : "hrs");
            if (span.Minutes > 0)
                return String.Format("{0} {1} ago",
                span.Minutes, span.Minutes == 1 ? "min" : "mins");
            if (span.Seconds > 5)
                return String.Format("{0} seconds ago", span.Seconds);
            // A future dt makes every part zero or negative, so it fails the checks above and
            // lands here as "just now".
            if (span.Seconds <= 5)
                return "just now";
            return string.Empty;
        }

        private async void OnbtnClicked(object sender, EventArgs e)
        {
            await this.Navigation.PushAsync(new BQSocialPostPage());
        }

        /// <summary>
        /// The button's ClassId holds its post's feed_id, and each loaded feed with that id is
        /// toggled. The flag flips first, then isLikeOrUnlike runs, then the count moves up if the
        /// new flag is 1 and down if it is 0.
        /// </summary>
        private async void OnLikeClicked(object sender, System.EventArgs e)
        {
            Button b = (Button)sender;
            string feed_id = b.ClassId;
            IEnumerable<BQSocialFeed> feedItem = feeds.Where(t => t.feed_id.Equals(feed_id));
            foreach (BQSocialFeed socialFeed in feedItem)
            {
                if (socialFeed.isCurrentUserLiked == 0)
                {
                    socialFeed.isCurrentUserLiked = 1;
                }
                else
                {
                    socialFeed.isCurrentUserLiked = 0;
                }
                socialFeed.isLikeOrUnlike();

                if (socialFeed.isCurrentUserLiked == 0)
                {
                    socialFeed.likes_count = socialFeed.likes_count - 1;
                }
                else
                {
                    socialFeed.likes_count = socialFeed.likes_count + 1;
                }

                // The local flag and count are already changed before this call. The error branch
                // undoes them.
                var responseResult = await App.ParseApiManagerObject.postAndUpdateSocialFeed(socialFeed);




                // Rebuilds the list in the current order, since under Popular the new count can
                // move the post, then scrolls back to it.
                if (responseResult == "Success")
                {


                    lstView.BeginRefresh();

                    if (sortingType == "Popular")
                    {
                        lstView.ItemsSource = feeds.OrderByDescending(x => x.likes_count).ToList();
                    }
                    else
                    {
                        lstView.ItemsSource = feeds.OrderByDescending(x => x.date).ToList();
                    }
                    lstView.ScrollTo(socialFeed, ScrollToPosition.Center, true);
                    lstView.EndRefresh();
                }
                else
                {
                    // A like that set the flag to 1 and took the count from 4 to 5 flips the flag
                    // back to 0 and, the flag no longer being 1, subtracts one, back to 4.
                    socialFeed.isCurrentUserLiked = 1 - socialFeed.isCurrentUserLiked;
                    socialFeed.isLikeOrUnlike();
                    socialFeed.likes_count = socialFeed.likes_count + (socialFeed.isCurrentUserLiked == 1 ? 1 : -1);
                    await this.DisplayAlert("Error", "Please try again.", "OK");

                }
            }
        }

        public void MenuClicked(object sender, System.EventArgs e)
        {

            Common.menuPage.IsPresented = true;

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Fetches on each appearance, including the return from the post page, so a new post
            // shows without a manual refresh.
            getFeeds();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Ends the 30-minute reloads; the next appearance loads again and restarts them.
            loadCount++;
        }

        /// <summary>
        /// Clearing the selection removes the row highlight and lets the same row raise the event
        /// again when tapped next.
        /// </summary>
        public void onListTapped(object sender, SelectedItemChangedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
        }
    }
}
