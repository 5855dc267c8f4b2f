/*
 * While the page is visible, it listens for "Push" messages carrying a BQPushMessage. It shows
 * each one as an alert, then stamps it with the current user's ID and a delivered flag of 1 and
 * posts it through App.ParseApiManagerObject.
 */
using System;

using Xamarin.Forms;

namespace MultiEventsApp
{
    public partial class BQParentPage : ContentPage
    {
        public BQParentPage()
        {
            InitializeComponent();        
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Subscribe to MessagingCenter event "Push" 
            MessagingCenter.Subscribe<BQPushMessage>(this, "Push", (BQPushMessage sender) =>
            {
                displayAlert(sender);
            });

          
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Pairs with the subscription in OnAppearing, so alerts only appear while this page is
            // on screen.
            MessagingCenter.Unsubscribe<BQPushMessage>(this,"Push");
        }

        public async void displayAlert(BQPushMessage sender)
        {
            // Show the push message as an alert
            this.DisplayAlert("", sender.message, "Ok");

            // The alert is not awaited, so the delivered status is posted without waiting for the
            // user to tap Ok.
            sender.message_user_Id = Common.newUser.ID;
            sender.isMessageDelivered = 1;

            await App.ParseApiManagerObject.postPushMessageDeliveredStatus(sender);
        }
    }
}
