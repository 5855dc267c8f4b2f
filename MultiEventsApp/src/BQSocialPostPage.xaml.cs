/*
 * Lets the user write a post of up to 300 characters, attach an optional photo from the camera or
 * album, and send it. Text and photo are copied into the one _socialFeed as they change, so
 * posting just adds the current user and hands it to the API manager. While sending, the page is
 * disabled behind a spinner. Success pops back to the feed, and failure re-enables the page with
 * an error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Newtonsoft.Json;
using Plugin.Media;
using Plugin.Media.Abstractions;

namespace MultiEventsApp
{
    public partial class BQSocialPostPage : BQParentPage
    {
        /// <summary>
        /// One instance per page, filled by the text and photo handlers; a retry after an error
        /// resends the same content.
        /// </summary>
        public BQSocialFeed _socialFeed = new BQSocialFeed();
        byte[] ImageBytes;
        public BQSocialPostPage()
        {
            InitializeComponent();
            var backTapGestureRecognizer = new TapGestureRecognizer();
            // Leaves without posting; the feed page builds a new post page on each click, so
            // nothing typed carries over.
            backTapGestureRecognizer.Tapped += (sender, e) => {
               
               this.Navigation.PopAsync();

            };
            stackLayoutActionBar.GestureRecognizers.Add(backTapGestureRecognizer);
            txtView.TextChanged += txtView_OnTextChanged;
            btnUploadPhoto.Clicked += OnUploadPhotoClicked;
            btn.Clicked += OnPostClicked;
        }

        public void txtView_OnTextChanged(object sender, EventArgs e)
        {
            Editor editor = sender as Editor;
            string currentText = editor.Text;

            // Test the length of the text.
            if (currentText.Length > 300)
            {
                // Removes only the last character; setting editor.Text raises TextChanged again,
                // which repeats this until 300 remain, so pasting 305 characters trims five times.
                currentText = currentText.Remove(currentText.Length - 1);
                editor.Text = currentText;
            }
            // Every change is copied, so posting needs no separate read of the editor.
            _socialFeed.feed_description = currentText;
        }

        private void OnUploadPhotoClicked(object sender, System.EventArgs e)
        {

            openActionSheet();

        }

        private void OnPostClicked(object sender, System.EventArgs e)
        {
            postSocialFeed(_socialFeed);
        }

        public async void openActionSheet()
        {
            // Must finish before the camera checks and the take or pick calls.
            await CrossMedia.Current.Initialize();
            // Cancel or dismissing the sheet matches neither case, so file stays null and the
            // method returns below.
            var action = await DisplayActionSheet("Options", "Cancel", null, "Take Photo", "Choose from Album");
            MediaFile file = null;
            switch (action)
           
            {
                case "Take Photo":
                    if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                    {
                        await DisplayAlert("No Camera", ":( No camera available.", "OK");
                        return;
                    }

                    // Android asks for 50 percent size and quality, other platforms 10, for the
                    // camera and album alike.
                    if (Device.OS == TargetPlatform.Android)
                    {
                         file = await CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
                        {
                            PhotoSize = Plugin.Media.Abstractions.PhotoSize.Custom,
                            CustomPhotoSize = 50,
                            CompressionQuality = 50
                        });
                    }
                    else
                    {
                         file = await CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
                        {
                            PhotoSize = Plugin.Media.Abstractions.PhotoSize.Custom,
                            CustomPhotoSize = 10,
                            CompressionQuality = 10
                        });
                    }
                    break;

                case "Choose from Album":

                    if (Device.OS == TargetPlatform.Android)
                    {
                        file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                        {
                            PhotoSize = Plugin.Media.Abstractions.PhotoSize.Custom,
                            CustomPhotoSize = 50,
                            CompressionQuality = 50
                        });
                    }
                    else
                    {
                        file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                        {
                            PhotoSize = Plugin.Media.Abstractions.PhotoSize.Custom,
                            CustomPhotoSize = 10,
                            CompressionQuality = 10
                        });
                    }
                    break; 
            }

            // Also null when the camera or picker is cancelled, which keeps any earlier photo on
            // the post.
            if (file == null)
                return;



            var loadStream = file.GetStream();

            // A later pick overwrites both the path and the bytes.
            _socialFeed.feed_img = file.Path;

            using (var memoryStream = new System.IO.MemoryStream())
            {
                // Copies the file's bytes into memory, then closes the file.
                loadStream.CopyTo(memoryStream);
                ImageBytes = memoryStream.ToArray();
                _socialFeed.imageByte = ImageBytes;
            }
            loadStream.Dispose();
        }

        /// <summary>
        /// Hands url and data, with Common.newUser, to the API manager's UploadUserPortrait.
        /// </summary>
        public async void savePhoto(string url, byte[] data)
        {
            await App.ParseApiManagerObject.UploadUserPortrait(Common.newUser, url, data);
        }


        private async void postSocialFeed(BQSocialFeed socialFeed)
        {

            activityIndicaor.IsVisible = true;
            // Disabling Content blocks another tap on Post while the request runs.
            Content.IsEnabled = false;
            socialFeed.user = Common.newUser;
            var responseResult = await App.ParseApiManagerObject.postSocialFeed(socialFeed);

            // Only the exact string "Success" counts; any other result takes the error branch.
            if (responseResult == "Success")
            {
                activityIndicaor.IsVisible = false;
                Content.IsEnabled = true;
                await this.Navigation.PopAsync();
            }
            else
            {
                activityIndicaor.IsVisible = false;
                Content.IsEnabled = true;
                await this.DisplayAlert("Error", "Please try again.", "OK");

            }
          

        }

    }
}
