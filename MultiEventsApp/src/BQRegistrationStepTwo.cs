/*
 * Runs the second registration step: the user picks a business area, and the page rebuilds the
 * form below that picker to suit it. When Next is pressed, the page checks the answers and stores
 * them on the shared Common.newUser before it moves to step three. A change of area removes every
 * tracked field section and appends the sections that area needs, then appends a fresh Next
 * button, so sections appear in the order they are appended. For Retail - Store and Retail - Field
 * the pickers cascade: choosing a division rebuilds the region picker and fills it from
 * Common.stores, and choosing a region fills the store-number picker. Common.stores is fetched
 * only while it is null, and the division picker is filled from it either when the picker is built
 * or when a pending fetch completes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace MultiEventsApp
{
	public partial class BQRegistrationStepTwo : ContentPage
	{
		public object refUser;
        /// <summary>
        /// Each child layout field holds the section currently shown for one field, so that section
        /// can be removed before a replacement is appended; removeAllChild goes through all of
        /// them. A null field means that section has never been built.
        /// </summary>
        private StackLayout parentStackLayout, childStackLayoutJobRole, childStackLayoutDivision, childStackLayoutRegion, childStackLayoutStoreNumber, childStackLayoutFunction, childStackLayoutTextFunction, childStackLayoutTextName, childStackLayoutTextJobRole, childStackLayoutNextButton;
        private ScrollView scrollView;
        /// <summary>
        /// Each picker field points at the most recent picker of its kind. The show methods
        /// reassign it on every call, and the handlers and the Next handler read selections only
        /// through these fields.
        /// </summary>
        private Picker pickerBusinessArea, pickerJobRole, pickerDivision, pickerRegion, pickerStoreNumber,pickerFunction;
        /// <summary>
        /// Free-text inputs used by the SSO and Group areas; the Next handler reads entryFunction
        /// and entryJobRole from whatever entry they last pointed at.
        /// </summary>
        private Entry entryFunction, entryName, entryJobRole;
        /// <summary>
        /// Made visible at the start of the Next handler and hidden again on both the valid and the
        /// invalid path.
        /// </summary>
        private ActivityIndicator loadingIndicator;
        /// <summary>
        /// Option lists are filled once in the constructor. The order of businessAreas matters,
        /// because its indexes pick the branch in every area-dependent handler.
        /// </summary>
        private List<string> businessAreas = new List<string>();
        private List<string> arrayRetailStoreJobRole = new List<string>();
        private List<string> arrayRetailFieldJobRole = new List<string>();
        private List<string> arrayFunction = new List<string>();

        /// <summary>
        /// Builds the starting form in this order: the intro label, the business-area picker, a
        /// job-role picker preloaded with the store roles, then the Next button.
        /// </summary>
        public BQRegistrationStepTwo()
        {
            this.InitializeComponent();
            this.BackgroundColor = Color.FromHex("#ededed");
            NavigationPage.SetTitleIcon(this, Constants.NAV_IMAGE);
            NavigationPage.SetHasNavigationBar (this, false);
            // syncStores is async void and is not awaited. If a fetch is needed, the constructor
            // carries on from the first await, so the pickers below exist before the stores
            // arrive, and syncStores fills the division picker afterwards if one has been built by
            // then.
            syncStores();
            businessAreas.Add("Retail - Store");
            businessAreas.Add("SSO");
            businessAreas.Add("Retail - Field");
            businessAreas.Add("Group");

            arrayRetailStoreJobRole.Add("Unit Manager");
            arrayRetailStoreJobRole.Add("Deputy Manager");
            arrayRetailStoreJobRole.Add("Trading Manager");
            arrayRetailStoreJobRole.Add ("Other");

            arrayRetailFieldJobRole.Add("Regional Manager");
            arrayRetailFieldJobRole.Add("Divisional Director");
            arrayRetailFieldJobRole.Add("Asset Protection Partner");
            arrayRetailFieldJobRole.Add("HR People Partner");
            arrayRetailFieldJobRole.Add("HR Manager");
            arrayRetailFieldJobRole.Add("Retail Change Partner");
            arrayRetailFieldJobRole.Add("Retail Change Agent");
            arrayRetailFieldJobRole.Add("Other");

            arrayFunction.Add ("HR");
            arrayFunction.Add ("Customer and Marketing");
            arrayFunction.Add ("Retail");
            arrayFunction.Add ("Commercial");
            arrayFunction.Add ("Finance");
            arrayFunction.Add ("Property");
            arrayFunction.Add ("Logistics");
            arrayFunction.Add ("Homefit");
            arrayFunction.Add("Other");

            // parentStackView comes from the page markup loaded by InitializeComponent, so this
            // must follow that call; every section below is appended to it.
            parentStackLayout = parentStackView;
            loadingIndicator = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Color = Color.Black,
                IsVisible = false,
                IsRunning = true
            };

            // The navigation bar is hidden above, so tapping the page's own action bar is the way
            // back to the previous page.
            var tapActionBarHome = new TapGestureRecognizer();
            tapActionBarHome.Tapped += (sender, e) =>
            {
                Navigation.PopAsync();
            };
            stackLayoutActionBar.GestureRecognizers.Add(tapActionBarHome);
            // Each of these calls appends to the end of parentStackLayout, and showPicker also
            // appends the job-role section, which is why the Next button ends up last.
            createLabel();
            showPicker(businessAreas);
            createNextButton();
            App.PlatformManagerObject.TrackEvent(Constants.CustomEvent_RegistrationStep2Screen);
        }

        /// <summary>
        /// Fetches the stores only when none are cached; with a cached list it does nothing,
        /// because showPickerDivision then reads Common.stores directly. After the await it adds
        /// division names only if a division picker exists, which happens only once Retail - Store
        /// or Retail - Field has been chosen.
        /// </summary>
        private async void syncStores()
        {
            if (Common.stores == null)
            {
                Common.stores = await App.ParseApiManagerObject.GetAllStoresAsync();
                if (pickerDivision != null && Common.stores != null)
                {
                    foreach (BQStore store in Common.stores)
                    {
                        // The Contains check keeps one entry per division: stores in divisions A,
                        // B, A add A and then B.
                        if (!pickerDivision.Items.Contains(store.Division))
                        {
                            pickerDivision.Items.Add(store.Division);
                        }
                    }
                }
            }
        }

		/// <summary>
		/// Runs on every change of business area. The intro label and the business-area section are
		/// not tracked in any field, so removeAllChild leaves them at the top and only the fields
		/// below are rebuilt.
		/// </summary>
		void OnPickerSelectedIndexChanged(object sender, EventArgs args)
		{
			Picker picker = (Picker)sender;
			int selectedIndex = picker.SelectedIndex;
            // This also removes the Next button, which is what lets createNextButton at the end
            // append a single new one below the fresh fields.
            removeAllChild();
			// The index follows the order of the businessAreas list built in the constructor: 0 is
			// "Retail - Store", 1 "SSO", 2 "Retail - Field", 3 "Group". Reordering that list
			// changes which fields each area gets here, in the division and region handlers, and
			// in the switch in OnbtnNextToRegThreeClicked.
			if (selectedIndex == 0) {
                showPickerJobRole(arrayRetailStoreJobRole);
                // Common.stores is still null if the fetch that syncStores started has not
                // finished; the division picker is then empty until syncStores fills it.
                showPickerDivision(Common.stores);
                // businessAreas is passed only to satisfy the parameter. showPickerRegion and
                // showPickerStoreNumber build empty, disabled pickers, which are filled later from
                // the division and region handlers.
                showPickerRegion(businessAreas);
                showPickerStoreNumber(businessAreas);
            }else if (selectedIndex == 1) {
                // For SSO the function comes from a fixed list, and the job role is typed.
                showPickerFunction(arrayFunction);
                // Sets entryJobRole, which the Next handler reads for SSO.
                createKingfisherJobRoleEntry();
            } else if (selectedIndex == 2) {
                // Retail - Field stops at region; it gets no store-number section.
                showPickerJobRole(arrayRetailFieldJobRole);
                showPickerDivision(Common.stores);
                showPickerRegion(businessAreas);
            } else if (selectedIndex == 3) {
                // For Group both the function and the job role are typed.
                createKingfisherFunctionEntry();
                createKingfisherJobRoleEntry();
            }	
            // Runs for every index, including -1, in which case only Next follows the
            // business-area picker.
            createNextButton();
		}

		/// <summary>
		/// Left empty: the job role is read from pickerJobRole only when Next is clicked, so
		/// picking one changes nothing on screen.
		/// </summary>
		void OnPickerRetailStoreJobRoleSelectedIndexChanged(object sender, EventArgs args)
		{
		}

        /// <summary>
        /// Turns a division choice into region options. For Retail - Store it also discards the
        /// store-number section, because its codes came from a region of the previous division.
        /// </summary>
        void OnPickerDivisionSelectedIndexChanged(object sender, EventArgs args)
        {
            Picker picker = (Picker)sender;
            int selectedIndex = picker.SelectedIndex;
            string selectedDivision = picker.Items[selectedIndex];
            var businessAreaIndex = pickerBusinessArea.SelectedIndex;
            if (businessAreaIndex == 0)
            {
                // Region and store number are removed and appended again, and Next is removed
                // first so it can be appended after them and stay last.
                if (childStackLayoutStoreNumber != null)
                {
                    parentStackLayout.Children.Remove(childStackLayoutStoreNumber);
                }
                if (childStackLayoutRegion != null)
                {
                    parentStackLayout.Children.Remove(childStackLayoutRegion);
                }
                if (childStackLayoutNextButton != null)
                {
                    parentStackLayout.Children.Remove(childStackLayoutNextButton);
                }
                // These build new empty pickers and repoint pickerRegion and pickerStoreNumber, so
                // regions and codes from the previous division do not carry over.
                showPickerRegion(businessAreas);
                showPickerStoreNumber(businessAreas);
                createNextButton();
            }
            else if(businessAreaIndex == 2)
            {
                if (childStackLayoutRegion != null)
                {
                    parentStackLayout.Children.Remove(childStackLayoutRegion);
                }
                if (childStackLayoutNextButton != null)
                {
                    parentStackLayout.Children.Remove(childStackLayoutNextButton);
                }
                showPickerRegion(businessAreas);
                createNextButton();
            }
            // Distinct compares BQStore instances, so it drops no repeated region. Duplicate regions
            // are instead handled by the remove-then-add below: each region name appears only once,
            // and a repeated region moves to the end of the list.
            foreach (BQStore store in Common.stores.Where(x => x.Division == selectedDivision).Distinct())
            {
                // Worked example: for stores whose regions are North, South, North, the list goes
                // North, then North and South, then South and North.
                pickerRegion.Items.Remove(store.Region);
                pickerRegion.Items.Add(store.Region);
            }
            // Enabled only after it has been filled; showPickerRegion builds it disabled, so no
            // region can be chosen before a division.
            pickerRegion.IsEnabled = true;
        }

        /// <summary>
        /// Turns a region choice into store-number options. Only Retail - Store rebuilds the
        /// store-number section here; the null checks below cover Retail - Field being reached
        /// before any store-number picker was built.
        /// </summary>
        void OnPickerRegionSelectedIndexChanged(object sender, EventArgs args)
        {
            Picker picker = (Picker)sender;
            int selectedIndex = picker.SelectedIndex;
            string selectedRegion = picker.Items[selectedIndex];
            var businessAreaIndex = pickerBusinessArea.SelectedIndex;
            if (businessAreaIndex == 0)
            {
                if (childStackLayoutStoreNumber != null)
                {
                    parentStackLayout.Children.Remove(childStackLayoutStoreNumber);
                }
                if (childStackLayoutNextButton != null)
                {
                    parentStackLayout.Children.Remove(childStackLayoutNextButton);
                }
                // A fresh picker drops the codes of the previous region. Next was removed just
                // above and is appended again after it, so it stays last.
                showPickerStoreNumber(businessAreas);
                createNextButton();
            }
            // Stores are matched on Region, and the Contains check keeps one entry per code:
            // stores with codes 12, 12, 40 add 12 and then 40.
            foreach (BQStore store in Common.stores.Where(x => x.Region == selectedRegion).Distinct())
            {
                if (pickerStoreNumber != null && !pickerStoreNumber.Items.Contains(store.NewStoreCode))
                {
                    pickerStoreNumber.Items.Add(store.NewStoreCode);
                }
            }
            if (pickerStoreNumber != null)
            {
                pickerStoreNumber.IsEnabled = true;
            }
		}

        /// <summary>
        /// Detaches every tracked section that has been built. The fields are not reset to null, so
        /// later calls also try to remove layouts that are already detached, which has no effect.
        /// </summary>
        void removeAllChild()
        {
            if (childStackLayoutJobRole != null)
            {
                parentStackLayout.Children.Remove(childStackLayoutJobRole);
            }
            if (childStackLayoutDivision != null)
            {
                parentStackLayout.Children.Remove(childStackLayoutDivision);
            }
            if (childStackLayoutRegion != null)
            {
                parentStackLayout.Children.Remove(childStackLayoutRegion);
            }
            if (childStackLayoutJobRole != null)
            {
                parentStackLayout.Children.Remove(childStackLayoutJobRole);
            }
            if (childStackLayoutFunction != null)
            {
                parentStackLayout.Children.Remove(childStackLayoutFunction);
            }
            if (childStackLayoutStoreNumber != null)
            {
                parentStackLayout.Children.Remove(childStackLayoutStoreNumber);
            }
            if (childStackLayoutNextButton != null)
            {
                parentStackLayout.Children.Remove(childStackLayoutNextButton);
            }
            if (childStackLayoutTextJobRole != null)
            {
                parentStackLayout.Children.Remove(childStackLayoutTextJobRole);
            }
            if (childStackLayoutTextName != null)
            {
                parentStackLayout.Children.Remove(childStackLayoutTextName);
            }
            if (childStackLayoutTextFunction != null)
            {
                parentStackLayout.Children.Remove(childStackLayoutTextFunction);
            }
        }

        /// <summary>
        /// Builds the business-area section and sets pickerBusinessArea, whose SelectedIndex every
        /// area-dependent handler reads. It then appends the default job-role section, so the first
        /// screen shows both pickers.
        /// </summary>
        void showPicker(List<string> arrayList)
        {
            var labelText = new FormattedString();
            // Each field label is made of two spans: the field name and a required-field star in a
            // second colour.
            labelText.Spans.Add(new Span() { Text = "Business area ", ForegroundColor = Color.FromHex("#3C3C3C") });
            labelText.Spans.Add(new Span() { Text = "*", ForegroundColor = Color.FromHex("#ff6600") });

            Label label = new Label
            {
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = this.Width - 20,
                FormattedText = labelText,
                FontSize = Device.OnPlatform(15, 15, 18),
                FontFamily = Device.OnPlatform("ArialMT", "arial.ttf#arial", "\\Assets\\Fonts\\arial.ttf#arial")
            };

            Picker picker = new Picker
            {
                BackgroundColor = Color.White,
                TextColor = Color.FromHex("#3c3c3c")
            };
            pickerBusinessArea = picker;

            picker.SelectedIndexChanged += OnPickerSelectedIndexChanged;

            foreach (string business in arrayList)
            {
                picker.Items.Add(business);
            }

            StackLayout stackLayout = new StackLayout
            {
                Padding = new Thickness(20, 20, 20, 0),
                Spacing = 5,
                Children = {
					label,
					picker
				},
            };

            parentStackLayout.Children.Add(stackLayout);
            // This job-role section is tracked, so the first change of area removes it with
            // removeAllChild before it appends the sections for that area.
            showPickerJobRole(arrayRetailStoreJobRole);
        }

        /// <summary>
        /// Builds a job-role picker from the given list and replaces the previous job-role section.
        /// The new section is appended at the end, so a caller that wants Next last must remove the
        /// button first and append it again afterwards.
        /// </summary>
        void showPickerJobRole(List<string> arrayList)
        {

            var labelText = new FormattedString();
            labelText.Spans.Add(new Span() { Text = "Job role ", ForegroundColor = Color.FromHex("#3C3C3C") });
            labelText.Spans.Add(new Span() { Text = "*", ForegroundColor = Color.FromHex("#ff6600") });

			Label label = new Label {
				VerticalOptions = LayoutOptions.Start,
                WidthRequest = this.Width - 20,
                FormattedText = labelText,
                FontSize = Device.OnPlatform(15, 15, 18),
                FontFamily = Device.OnPlatform("ArialMT", "arial.ttf#arial", "\\Assets\\Fonts\\arial.ttf#arial")
            };

			Picker picker = new Picker {
				BackgroundColor = Color.White,
                TextColor = Color.FromHex("#3c3c3c")
            };
            pickerJobRole = picker;

            picker.SelectedIndexChanged += OnPickerRetailStoreJobRoleSelectedIndexChanged;

			foreach (string jobRole in arrayList) {
                picker.Items.Add(jobRole);
			}

            // Removing the old section first keeps a single job-role section even when this is
            // called without removeAllChild.
            if (childStackLayoutJobRole != null)
            {
                parentStackLayout.Children.Remove(childStackLayoutJobRole);
            }

            childStackLayoutJobRole = new StackLayout
			{
				Padding = new Thickness(20,20,20,0),
				Spacing = 5,
				Children = {
					label,
					picker
				},
			};

            parentStackLayout.Children.Add(childStackLayoutJobRole);
		}

        /// <summary>
        /// Lists each division name once, in the order the stores first mention it. A null store
        /// list gives an empty picker, which syncStores fills if its fetch completes while this
        /// picker is the current one.
        /// </summary>
        void showPickerDivision(List<BQStore> arrayList)
        {
            var labelText = new FormattedString();
            labelText.Spans.Add(new Span() { Text = "Division ", ForegroundColor = Color.FromHex("#3C3C3C") });
            labelText.Spans.Add(new Span() { Text = "*", ForegroundColor = Color.FromHex("#ff6600") });

            Label label = new Label
            {
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = this.Width - 20,
                FormattedText = labelText,
                FontSize = Device.OnPlatform(15, 15, 18),
                FontFamily = Device.OnPlatform("ArialMT", "arial.ttf#arial", "\\Assets\\Fonts\\arial.ttf#arial")
            };

            Picker picker = new Picker
            {
                BackgroundColor = Color.White,
                TextColor = Color.FromHex("#3c3c3c")
            };
            pickerDivision = picker;

            // A division choice starts the cascade in OnPickerDivisionSelectedIndexChanged.
            picker.SelectedIndexChanged += OnPickerDivisionSelectedIndexChanged;

            if (arrayList != null)
            {
                foreach (BQStore store in arrayList)
                {
                    if (!picker.Items.Contains(store.Division))
                    {
                        picker.Items.Add(store.Division);
                    }
                }
            }

            // An existing division section is replaced rather than duplicated.
            if (childStackLayoutDivision != null)
            {
                parentStackLayout.Children.Remove(childStackLayoutDivision);
            }
            childStackLayoutDivision = new StackLayout
            {
                Padding = new Thickness(20, 20, 20, 0),
                Spacing = 5,
                Children = {
					label,
					picker
				},
            };

            parentStackLayout.Children.Add(childStackLayoutDivision);
		}

        /// <summary>
        /// Repoints pickerRegion at a new picker, so the division handler's fill, which runs right
        /// after it calls this, goes into the picker now on screen.
        /// </summary>
        void showPickerRegion(List<string> arrayList)
        {
            var labelText = new FormattedString();
            labelText.Spans.Add(new Span() { Text = "Region ", ForegroundColor = Color.FromHex("#3C3C3C") });
            labelText.Spans.Add(new Span() { Text = "*", ForegroundColor = Color.FromHex("#ff6600") });

            Label label = new Label
            {
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = this.Width - 20,
                FormattedText = labelText,
                FontSize = Device.OnPlatform(15, 15, 18),
                FontFamily = Device.OnPlatform("ArialMT", "arial.ttf#arial", "\\Assets\\Fonts\\arial.ttf#arial")
            };

            Picker picker = new Picker
            {
                IsEnabled = false,
                BackgroundColor = Color.White,
                TextColor = Color.FromHex("#3c3c3c")
            };
            pickerRegion = picker;

            // A region choice fills the store-number picker in OnPickerRegionSelectedIndexChanged.
            picker.SelectedIndexChanged += OnPickerRegionSelectedIndexChanged;

            if (childStackLayoutRegion != null)
            {
                parentStackLayout.Children.Remove(childStackLayoutRegion);
            }
            childStackLayoutRegion = new StackLayout
            {
                Padding = new Thickness(20,20,20,0),
                Spacing = 5,
                Children = {
					label,
					picker
				},
            };

            parentStackLayout.Children.Add(childStackLayoutRegion);
        }

        /// <summary>
        /// Has no selection handler: the store code is read only when Next is clicked. The picker
        /// starts disabled and is enabled once the region handler has filled it.
        /// </summary>
        void showPickerStoreNumber(List<string> arrayList)
        {
            var labelText = new FormattedString();
            labelText.Spans.Add(new Span() { Text = "Store number ", ForegroundColor = Color.FromHex("#3C3C3C") });
            labelText.Spans.Add(new Span() { Text = "*", ForegroundColor = Color.FromHex("#ff6600") });

            Label label = new Label
            {
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = this.Width - 20,
                FormattedText = labelText,
                FontSize = Device.OnPlatform(15, 15, 18),
                FontFamily = Device.OnPlatform("ArialMT", "arial.ttf#arial", "\\Assets\\Fonts\\arial.ttf#arial")
            };

            Picker picker = new Picker
            {
                IsEnabled = false,
                BackgroundColor = Color.White,
                TextColor = Color.FromHex("#3c3c3c")
            };
            pickerStoreNumber = picker;

            if (childStackLayoutStoreNumber != null)
            {
                parentStackLayout.Children.Remove(childStackLayoutStoreNumber);
            }
            childStackLayoutStoreNumber = new StackLayout
            {
                Padding = new Thickness(20,20,20,0),
                Spacing = 5,
                Children = {
					label,
					picker
				},
            };

            parentStackLayout.Children.Add(childStackLayoutStoreNumber);
        }

        /// <summary>
        /// Used only for SSO. With no function selected, the Next handler shows the mandatory-field
        /// error.
        /// </summary>
        void showPickerFunction(List<string> arrayList)
        {
            var labelText = new FormattedString();
            labelText.Spans.Add(new Span() { Text = "Function ", ForegroundColor = Color.FromHex("#3c3c3c") });
            labelText.Spans.Add(new Span() { Text = "*", ForegroundColor = Color.FromHex("#ff6600") });

            Label label = new Label
            {
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = this.Width - 20,
                FormattedText = labelText,
                FontSize = Device.OnPlatform(15, 15, 18),
                FontFamily = Device.OnPlatform("ArialMT", "arial.ttf#arial", "\\Assets\\Fonts\\arial.ttf#arial")
            };

            Picker picker = new Picker
            {
                BackgroundColor = Color.White,
                TextColor = Color.FromHex("#3c3c3c")
            };
            pickerFunction = picker;

            foreach (string function in arrayList)
            {
                picker.Items.Add(function);
            }

            if (childStackLayoutFunction != null)
            {
                parentStackLayout.Children.Remove(childStackLayoutFunction);
            }

            childStackLayoutFunction = new StackLayout
            {
                Padding = new Thickness(20,20,20,0),
                Spacing = 5,
                Children = {
					label,
					picker
				},
            };

            parentStackLayout.Children.Add(childStackLayoutFunction);
        }

        /// <summary>
        /// Appended once in the constructor, before anything else, and not tracked, so it stays at
        /// the top through every change of area.
        /// </summary>
        void createLabel()
        {
            Label label = new Label
            {
                Text = "Please ensure all information is accurate as it will be used for badging purposes.",
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = Device.OnPlatform(17, 17, 21),
                FontFamily = Device.OnPlatform("ArialMT", "arial.ttf#arial", "\\Assets\\Fonts\\arial.ttf#arial"),
                TextColor = Color.FromHex("#3C3C3C")

            };
            StackLayout stackLayout = new StackLayout
            {
                Padding = new Thickness(20, 20, 20, 0),
                Spacing = 0,
                Children = {
                label
             },
            };

            parentStackLayout.Children.Add(stackLayout);
        }
        
		/// <summary>
		/// Appends a business-area label and an entry preset with the same text. Neither is stored
		/// in a field, so removeAllChild leaves this section in place.
		/// </summary>
		void createEntry()
		{
			Label label = new Label
			{
				Text = "Business Area",
				VerticalOptions = LayoutOptions.Start,
                WidthRequest = this.Width - 20,
                FontSize = 14
			};

			Entry businessAreaEntry = new Entry
			{
				Text = "Business Area",
				VerticalOptions = LayoutOptions.Start,
                WidthRequest = this.Width - 20,
                FontSize = 14
			};

			StackLayout stackLayout = new StackLayout
            {
                Padding = new Thickness(20, 20, 20, 0),
                Spacing = 0,
                Children = {
					label,
					businessAreaEntry
				},
			};
            parentStackLayout.Children.Add(stackLayout);
		}

        /// <summary>
        /// Appends an untracked free-text business-area section, then the function and job-role
        /// entry sections, which are tracked and replace any earlier ones.
        /// </summary>
        void createKingfisherEntry()
        {
            var labelText = new FormattedString();
            labelText.Spans.Add(new Span() { Text = "Business area", ForegroundColor = Color.FromHex("#3C3C3C"), FontFamily = Constants.FONT_ARIAL_REGULAR });
            labelText.Spans.Add(new Span() { Text = "*", ForegroundColor = Color.FromHex("#ff6600") });
            Label label = new Label
            {
                FormattedText = labelText,
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = this.Width - 20,
                FontSize = 14
            };

            Entry businessAreaEntry = new Entry
            {
                Text = "",
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = this.Width - 20,
                FontSize = 18,
                TextColor = Color.FromHex("#3C3C3C")
            };

            StackLayout stackLayout = new StackLayout
            {
                Padding = new Thickness(20, 20, 20, 0),
                Spacing = 5,
                Children = {
					label,
					businessAreaEntry
				},
            };

            parentStackLayout.Children.Add(stackLayout);

            createKingfisherFunctionEntry();
            createKingfisherJobRoleEntry();
        }

        /// <summary>
        /// Builds a required name entry, stores it in entryName and replaces any earlier name
        /// section; removeAllChild removes it through childStackLayoutTextName.
        /// </summary>
        void createKingfisherNameEntry()
        {
            var labelText = new FormattedString();
            labelText.Spans.Add(new Span() { Text="Name ", ForegroundColor = Color.FromHex("#3C3C3C"),FontFamily = Constants.FONT_ARIAL_REGULAR });
            labelText.Spans.Add(new Span() { Text = "*", ForegroundColor = Color.FromHex("#ff6600") });
            Label label = new Label
            {
                FormattedText = labelText,
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = this.Width - 20,
                FontSize = 14
            };

            Entry entryNameNew = new Entry
            {
                Text = "",
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = this.Width - 20,
                FontSize = 18,
                TextColor = Color.FromHex("#3c3c3c")
            };
            entryName = entryNameNew;
            if (childStackLayoutTextName != null)
            {
                parentStackLayout.Children.Remove(childStackLayoutTextName);
            }
            childStackLayoutTextName = new StackLayout
            {
                Padding = new Thickness(20, 20, 20, 0),
                Spacing = 5,
                Children = {
					label,
					entryNameNew
				},
            };

            parentStackLayout.Children.Add(childStackLayoutTextName);
        }
  
        /// <summary>
        /// The text typed here becomes the user's function for Group, and the Next handler rejects
        /// it when it is empty. entryFunction is reassigned each time, so it always points at the
        /// entry on screen.
        /// </summary>
        void createKingfisherFunctionEntry()
        {
            var labelText = new FormattedString();
            labelText.Spans.Add(new Span() { Text="Function ", ForegroundColor = Color.FromHex("#3C3C3C") });
            labelText.Spans.Add(new Span() { Text = "*", ForegroundColor = Color.FromHex("#ff6600") });
            Label label = new Label
            {
                FormattedText = labelText,
                VerticalOptions = LayoutOptions.Start,
                FontSize = Device.OnPlatform(15, 15, 18),
                FontFamily = Device.OnPlatform("ArialMT", "arial.ttf#arial", "\\Assets\\Fonts\\arial.ttf#arial"),
                WidthRequest = this.Width - 20
            };

            Entry functionEntry = new Entry
            {
                Text = "",
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = this.Width - 20,
                FontSize = 18,
                TextColor = Color.FromHex("#3c3c3c"),
                BackgroundColor = Color.FromHex("#ffffff")
            };
            entryFunction = functionEntry;
            
            if (childStackLayoutTextFunction != null)
            {
                parentStackLayout.Children.Remove(childStackLayoutTextFunction);
            }
            childStackLayoutTextFunction = new StackLayout
            {
                Padding = new Thickness(20, 20, 20, 0),
                Spacing = 5,
                Children = {
					label,
					functionEntry
				},
            };

            parentStackLayout.Children.Add(childStackLayoutTextFunction);
        }

        /// <summary>
        /// Shared by SSO and Group. The Next handler reads entryJobRole for both, so the field is
        /// reassigned on each call to point at the entry now on screen.
        /// </summary>
        void createKingfisherJobRoleEntry()
        {
            var labelText = new FormattedString();
            labelText.Spans.Add(new Span() { Text = "Job role ", ForegroundColor = Color.FromHex("#3C3C3C") });
            labelText.Spans.Add(new Span() { Text = "*", ForegroundColor = Color.FromHex("#ff6600") });
            Label label = new Label
            {
                FormattedText = labelText,
                VerticalOptions = LayoutOptions.Start,
                FontSize = Device.OnPlatform(15, 15, 18),
                FontFamily = Device.OnPlatform("ArialMT", "arial.ttf#arial", "\\Assets\\Fonts\\arial.ttf#arial"),
                WidthRequest = this.Width - 20
            };

            Entry jobRoleEntry = new Entry
            {
                Text = "",
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = this.Width - 20,
                FontSize = 18,
                TextColor = Color.FromHex("#3c3c3c"),
                BackgroundColor = Color.FromHex("#ffffff")
            };
            entryJobRole = jobRoleEntry;

            if (childStackLayoutTextJobRole != null)
            {
                parentStackLayout.Children.Remove(childStackLayoutTextJobRole);
            }
            childStackLayoutTextJobRole = new StackLayout
            {
                Padding = new Thickness(20, 20, 20, 0),
                Spacing = 5,
                Children = {
					label,
					jobRoleEntry
				},
            };

            parentStackLayout.Children.Add(childStackLayoutTextJobRole);
        }

        /// <summary>
        /// Appends a new Next section and only overwrites childStackLayoutNextButton; it does not
        /// remove the previous section. Each caller here either has no button yet or removes the
        /// old section first, which keeps a single button.
        /// </summary>
        void createNextButton()
        {
            Button button = new Button
            {
                Text = "NEXT",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                BorderRadius = 20,
                WidthRequest = this.Width - 20,
                BackgroundColor = Color.FromRgb(253, 103, 32),
                TextColor = Color.White,
                FontSize = Device.OnPlatform(20, 20, 24),
                FontFamily = Device.OnPlatform("ArialMT", "arial.ttf#arial", "\\Assets\\Fonts\\arial.ttf#arial")
            };
            button.Clicked += OnbtnNextToRegThreeClicked;

            childStackLayoutNextButton = new StackLayout
            {
                Padding = new Thickness(20,20,20,20),
                Spacing = 5,
                Children = {
                button
             },
            };

            parentStackLayout.Children.Add(childStackLayoutNextButton);
        }
		

		/// <summary>
		/// Checks the fields the selected area needs, in on-screen order, and stops at the first
		/// missing one with the same mandatory-field message. Only when all of them are present is
		/// a BQUserFunction built, attached to Common.newUser and step three pushed.
		/// </summary>
		async void OnbtnNextToRegThreeClicked (object sender, EventArgs e) 
		{
            // Clears the error from an earlier attempt before checking again.
            stackLayoutError.IsVisible = false;
            loadingIndicator.IsVisible = true;
            BQUserFunction function = null;
            var user = Common.newUser;
            bool isValid = false;
            // With no area picked the index is -1, which falls to default and shows the error.
            var businessAreaIndex = pickerBusinessArea.SelectedIndex;
            switch (businessAreaIndex)
            {
                // Retail - Store needs all five pickers. The store-number picker stays at -1 until
                // a region choice has filled and enabled it.
                case 0:
                    {
                        // BusinessArea holds the displayed item text, such as "Retail - Store",
                        // not the index.
                        string businessArea = pickerBusinessArea.Items[pickerBusinessArea.SelectedIndex];
                        if (pickerJobRole.SelectedIndex >= 0)
                        {
                            string jobRole = pickerJobRole.Items[pickerJobRole.SelectedIndex];
                            if(pickerDivision.SelectedIndex >= 0)
                            {
                                string division = pickerDivision.Items[pickerDivision.SelectedIndex];
                                if (pickerRegion.SelectedIndex >= 0)
                                {
                                    string region = pickerRegion.Items[pickerRegion.SelectedIndex];
                                    if (pickerStoreNumber.SelectedIndex >= 0)
                                    {
                                        string storeNumber = pickerStoreNumber.Items[pickerStoreNumber.SelectedIndex];
                                        function = new BQUserFunction();
                                        function.BusinessArea = businessArea;
                                        function.JobRole = jobRole;
                                        function.Division = division;
                                        function.Region = region;
                                        function.StoreNumber = storeNumber;
                                        isValid = true;
                                    }
                                    else
                                    {
                                        stackLayoutError.IsVisible = true;
                                        lblError.Text = Constants.ALERT_MESSAGE_FIELD_MANDATORY;
                                    }
                                }
                                else
                                {
                                    stackLayoutError.IsVisible = true;
                                    lblError.Text = Constants.ALERT_MESSAGE_FIELD_MANDATORY;
                                }
                            }
                            else
                            {
                                stackLayoutError.IsVisible = true;
                                lblError.Text = Constants.ALERT_MESSAGE_FIELD_MANDATORY;
                            }
                        }
                        else
                        {
                            stackLayoutError.IsVisible = true;
                            lblError.Text = Constants.ALERT_MESSAGE_FIELD_MANDATORY;
                        }
                    }
                    break;
                // For SSO the function comes from the picker and the job role is typed; Division,
                // Region and StoreNumber stay unset.
                case 1:
                    {
                        string businessArea = pickerBusinessArea.Items[pickerBusinessArea.SelectedIndex];
                        if (pickerFunction.SelectedIndex >= 0)
                        {
                            string selectedFunction = pickerFunction.Items[pickerFunction.SelectedIndex];
                            // IsNullOrEmpty accepts text made only of spaces, so such a job role
                            // passes.
                            if (!string.IsNullOrEmpty(entryJobRole.Text))
                            {
                                string jobRole = entryJobRole.Text;
                                function = new BQUserFunction();
                                function.BusinessArea = businessArea;
                                function.JobRole = jobRole;
                                function.function = selectedFunction;
                                isValid = true;
                            }
                            else
                            {
                                stackLayoutError.IsVisible = true;
                                lblError.Text = Constants.ALERT_MESSAGE_FIELD_MANDATORY;
                            }
                        }
                        else
                        {
                            stackLayoutError.IsVisible = true;
                            lblError.Text = Constants.ALERT_MESSAGE_FIELD_MANDATORY;
                        }
                    }
                    break;
                // Retail - Field needs the same pickers as Retail - Store except the store number,
                // which stays unset.
                case 2:
                    {
                        string businessArea = pickerBusinessArea.Items[pickerBusinessArea.SelectedIndex];
                        if (pickerJobRole.SelectedIndex >= 0)
                        {
                            string jobRole = pickerJobRole.Items[pickerJobRole.SelectedIndex];
                            if (pickerDivision.SelectedIndex >= 0)
                            {
                                string division = pickerDivision.Items[pickerDivision.SelectedIndex];
                                if (pickerRegion.SelectedIndex >= 0)
                                {
                                    string region = pickerRegion.Items[pickerRegion.SelectedIndex];
                                    function = new BQUserFunction();
                                    function.BusinessArea = businessArea;
                                    function.JobRole = jobRole;
                                    function.Region = region;
                                    function.Division = division;
                                    isValid = true;
                                }
                                else
                                {
                                    stackLayoutError.IsVisible = true;
                                    lblError.Text = Constants.ALERT_MESSAGE_FIELD_MANDATORY;
                                }
                            }
                            else
                            {
                                stackLayoutError.IsVisible = true;
                                lblError.Text = Constants.ALERT_MESSAGE_FIELD_MANDATORY;
                            }

                        }
                        else
                        {
                            stackLayoutError.IsVisible = true;
                            lblError.Text = Constants.ALERT_MESSAGE_FIELD_MANDATORY;
                        }
                    }
                    break;
                // For Group both the function and the job role are free text and must not be
                // empty.
                case 3:
                    {
                        string businessArea = pickerBusinessArea.Items[pickerBusinessArea.SelectedIndex];
                        if (!string.IsNullOrEmpty(entryFunction.Text))
                        {
                            if (!string.IsNullOrEmpty(entryJobRole.Text))
                            {
                                function = new BQUserFunction();
                                function.BusinessArea = businessArea;
                                function.function = entryFunction.Text;
                                function.JobRole = entryJobRole.Text;
                                isValid = true;
                            }
                            else
                            {
                                stackLayoutError.IsVisible = true;
                                lblError.Text = Constants.ALERT_MESSAGE_FIELD_MANDATORY;
                            }

                        }
                        else
                        {
                            stackLayoutError.IsVisible = true;
                            lblError.Text = Constants.ALERT_MESSAGE_FIELD_MANDATORY;
                        }
                    }
                    break;
                default:
                    {
                        stackLayoutError.IsVisible = true;
                        lblError.Text = Constants.ALERT_MESSAGE_FIELD_MANDATORY;
                    }
                    break;
            }
            // The indicator is hidden on both paths, before any navigation starts.
            if (isValid)
            {
                loadingIndicator.IsVisible = false;
                // A missing Common.newUser is created here so the function can still be attached.
                if (user == null)
                {
                    Common.newUser = new BQUser();
                    user = Common.newUser;
                }
                user.userFunction = function;
                // Pushed only after the function is stored, so Common.newUser already holds it
                // when step three is constructed.
                await Navigation.PushAsync(new BQRegistrationStepThree());
            }
            else
            {
                loadingIndicator.IsVisible = false;
            }
			
		}
	}
}
