using System.Threading.Tasks;
using StudioMobile.Helpers;
using EvdaVia.MobileWebService;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StudioMobile.Views.Settings
{
	public partial class LicensePage : SwContentPage
	{
		private bool _fromLogin;

		/// <summary>
		/// The parameterless constructor treats the page as opened from login, so the back label is
		/// shown and back returns to the login page.
		/// </summary>
		public LicensePage() : this(true) { }

		public LicensePage(bool fromLogin = false)
		{
			// The request must exist before the table is built, because the entry cells'
			// TextChanged handlers write straight into it.
			NewLicenseInfo = new SwQtMobileLicenseRequest();

			// Set page name is for errors and logging purposes
			PageName = "Licensing";

			GlobalFunctions.CurrentDebugLogs.AddRecord($"{PageName}: Page Initialization");

			//set the local variable from login, so that;
			//backbutton can be set to show for when user didnt login.
			_fromLogin = fromLogin;

			// Initialize the screen
			InitializeComponent();

			// Load in all settings info... Prompt for login information or license information, license needs to be present when user
			// hits login... A user can bypass visiting the licensing screen if the IP address has already been set from login page
			LoadLicensingInfo(App.CurrentLicenseInfo.IsValidated);

			// Device ID and name travel with the register request. They are read again from
			// PhoneFunctions for display, not taken from this object.
			NewLicenseInfo.DeviceID= PhoneFunctions.ReturnDeviceID();
			NewLicenseInfo.DeviceName = PhoneFunctions.ReturnDeviceName();
			
			// Add in tabs for iOS
			MainSettings.CreateAndSetTabGridView(grdTabsForIOS, false, SwitchPage);

			// Insure that if user came from login page they can go back without licensing
			if (_fromLogin)
			{
				lblBack.IsVisible = true;
				lblBack.GestureRecognizers.Add(new TapGestureRecognizer()
				{
					Command = new Command(() => OnBackButtonPressed())
				});
			}

			// Text events raised while the page is being set up are ignored until this point. The
			// handler returns early while IsLoading is true.
			IsLoading = false;
		}

		private SwQtMobileLicenseRequest NewLicenseInfo; 

		protected override bool OnBackButtonPressed()
		{
			if (_fromLogin)
			{
				Application.Current.MainPage = new Login.LoginPage();
				// Returning true consumes the back press after the main page has been replaced
				// with the login page, so base navigation does not also run.
				return true;
			}

			return base.OnBackButtonPressed();
		}

		private void SwitchPage(object sender, System.EventArgs e)
		{
			var tabbedPage = Parent as TabbedPage;
			// This assumes the page is hosted directly in a TabbedPage and always switches to its
			// first child.
			tabbedPage.CurrentPage = tabbedPage.Children[0]; // 1st tab
		}

		///<summary> Load the settings in to a new list </summary>
		///<param name="validated">Boolean from App.CurrentLicenseInfo</param>
		private async void LoadLicensingInfo(bool validated = true)
		{
			// This is async void and the callers never await it. The table therefore appears some
			// time after the constructor or the server result has returned.
			await Task.Run(() =>
			{
				GlobalFunctions.CurrentDebugLogs.AddRecord($"{PageName}: Loading License Information {(validated? "[Licensed]" : "[Unlicensed]")}");

				TableRoot tableRoot = new TableRoot();
				TableSection ts = new TableSection();
				if (validated)
				{
					ts.Add(new SwHeaderCell(StudioMobile.Resx.AppResources.lblUserInformation.ToUpper(), SwHeaderCell.eHeaderSize.ShortText));
					ts.Add(new SwLabelCell(StudioMobile.Resx.AppResources.lblLicensedUserName, App.CurrentLicenseInfo.UserName)
					{
						Orientation = StackOrientation.Horizontal,
						BackgroundColor = Color.White,
					});
					SwLabelCell emailLabel = new SwLabelCell(StudioMobile.Resx.AppResources.lblLicensedUserEmail, App.CurrentLicenseInfo.EmailAddress)
					{
						Orientation = StackOrientation.Horizontal,
						BackgroundColor = Color.White,
						LabelTextSize = SwLabel.eTextSize.Standard
					};
					emailLabel.GetValueLabel().HorizontalTextAlignment = TextAlignment.End; //better for long emails
					ts.Add(emailLabel);
				}
				else
				{
					ts.Add(new SwHeaderCell(StudioMobile.Resx.AppResources.lblPleaseLoginToServer, SwHeaderCell.eHeaderSize.LongText)
					{
						VerticalOptions = LayoutOptions.End,
						Height = 45
					});
					ts.Add(new SwTextEntryCell(StudioMobile.Resx.AppResources.lblLicensedUserEmail, string.Empty, StackOrientation.Horizontal)
					{
						BackgroundColor = Color.White,
						TextChanged = UpdateLicenseText,
						PropertyName = "Email",
					});
					SwTextEntryCell passEntry = new SwTextEntryCell(StudioMobile.Resx.AppResources.lblPassword, string.Empty, StackOrientation.Horizontal)
					{
						IsPassword = true,
						MaxLength = 12,
						BackgroundColor = Color.White,
						TextChanged = UpdateLicenseText,
						PropertyName = "Password",
					};
					ts.Add(passEntry);
				}

				if (validated)
				{
					ts.Add(new SwHeaderCell(StudioMobile.Resx.AppResources.lblDeviceInformation.ToUpper(), SwHeaderCell.eHeaderSize.ShortText));
					ts.Add(new SwLabelCell(StudioMobile.Resx.AppResources.lblDeviceID, PhoneFunctions.ReturnDeviceID())
					{
						Orientation = StackOrientation.Horizontal,
						BackgroundColor = Color.White,
					});
					ts.Add(new SwLabelCell(StudioMobile.Resx.AppResources.lblDeviceName, PhoneFunctions.ReturnDeviceName())
					{
						Orientation = StackOrientation.Horizontal,
						BackgroundColor = Color.White,
					});
				}


				//build the licensing sections last...
				if (validated)
				{
					ts.Add(new SwHeaderCell(StudioMobile.Resx.AppResources.lblLicenseInformation.ToUpper(), SwHeaderCell.eHeaderSize.ShortText));
					// The shown account joins the customer and licence account numbers with a
					// dash, for example 1234 and 7 give "1234-7".
					ts.Add(new SwLabelCell(StudioMobile.Resx.AppResources.lblLicenseAcctNum, $"{App.CurrentUserInfo.CustomerAccountNumber}-{App.CurrentLicenseInfo.AccountNumber}")
					{
						Orientation = StackOrientation.Horizontal,
						BackgroundColor = Color.White,
					});

					ts.Add(new SwLabelCell(StudioMobile.Resx.AppResources.lblNextExpires, App.CurrentLicenseInfo.ExpiresOn)
					{
						Orientation = StackOrientation.Horizontal,
						BackgroundColor = Color.White,
					});

					var moduleCell = new SwLabelCell(StudioMobile.Resx.AppResources.lblLicensedModules, "")
					{
						ExpandText = true,
						Orientation = StackOrientation.Horizontal,
						BackgroundColor = Color.White,
					};
					moduleCell.ForceUpdateSize();
					ts.Add(moduleCell);
					// The separator is a verbatim string, so it splits on the two characters
					// backslash and n, not on a real line break. For example "Sales\nStock"
					// holding that literal pair gives two rows, "Sales" and "Stock".
					// RemoveEmptyEntries drops blanks, so "\n\nSales" gives one row, and an empty
					// Modules string adds no module rows.
					foreach (var item in App.CurrentLicenseInfo.Modules.Split(new string[] { @"\n" }, System.StringSplitOptions.RemoveEmptyEntries))
					{
						ts.Add(new SwLabelCell("     " + item, "")
						{
							Orientation = StackOrientation.Horizontal,
							BackgroundColor = Color.White
						});
					}

					SwButtonCell btnC = new SwButtonCell()
					{
						ButtonText = StudioMobile.Resx.AppResources.btnUpdateLicense,
						ButtonTapped = UpdateLicense,
					};
					btnC.GetButton().IsEnabled = validated;
					ts.Add(btnC);

					btnC = new SwButtonCell()
					{
						ButtonText = StudioMobile.Resx.AppResources.btnGiveBackLicense,
						ButtonTapped = GiveBackLicense
					};
					btnC.GetButton().IsEnabled = validated;
					ts.Add(btnC);
				}
				else
				{
					ts.Add(new SwHeaderCell(StudioMobile.Resx.AppResources.lblPasscodeInfo, SwHeaderCell.eHeaderSize.LongText)
					{
						LabelTextAttributes = FontAttributes.Bold,
						Height = 45
					});

					// A give-back code returned by an earlier give-back is shown here so the user
					// can see it while unlicensed.
					if (App.CurrentLicenseInfo.LastGiveBackCode != string.Empty)
					{
						ts.Add(new SwHeaderCell(string.Format(StudioMobile.Resx.AppResources.lblLastGiveBackCode, App.CurrentLicenseInfo.LastGiveBackCode), SwHeaderCell.eHeaderSize.LongText));
					}

					// The numeric keyboard and the 12-character limit apply to the raw input.
					// UpdateLicenseText reformats the value through FormatPasscodeString.
					ts.Add(new SwTextEntryCell(StudioMobile.Resx.AppResources.lblLicensePasscode, string.Empty, StackOrientation.Horizontal)
					{
						MaxLength = 12,
						BackgroundColor = Color.White,
						TextChanged = UpdateLicenseText,
						PropertyName = "Passcode",
						Keyboard = Keyboard.Numeric
					});

					SwButtonCell btnC = new SwButtonCell()
					{
						ButtonText = StudioMobile.Resx.AppResources.btnRegisterLicense,
						ButtonTapped = RegisterLicense,
					};
					ts.Add(btnC);
				}

				tableRoot.Add(ts);
				// The table is built inside Task.Run, off the UI thread. The view properties must
				// only be assigned back on the main thread.
				Device.BeginInvokeOnMainThread(() =>
				{
					tblLicensing.HasUnevenRows = true;
					tblLicensing.BackgroundColor = Color.White;
					tblLicensing.Root = tableRoot;
				});
			});
		}

		///<summary> Fires when text is changed in the settings screen </summary>
		///<param name="sender">Calling Control</param>
		///<param name="e">EventArgs Associated</param>
		private void UpdateLicenseText(object sender, System.EventArgs e)
		{
			//Logic on the Text Change Events here also determines the username/password entries of the user here so 
			//everything can be sent back at once when the user is ready...
			if (IsLoading)
				return;

			// This is an exact type match, so a subclass of SwTextEntryCell never updates the
			// request.
			if (sender.GetType() == typeof(SwTextEntryCell))
			{
				var c = (SwTextEntryCell)sender;
				switch (c.PropertyName)
				{
					case "Email":
						NewLicenseInfo.EmailAddress = ((TextChangedEventArgs)e).NewTextValue;
						try
						{
							// Trim throws if NewTextValue is null. The empty catch then leaves
							// EmailAddress as the raw value rather than failing the handler.
							NewLicenseInfo.EmailAddress = NewLicenseInfo.EmailAddress.Trim().ToLower();
						}
						catch (System.Exception) { }
						break;
					case "Password":
						NewLicenseInfo.Password = ((TextChangedEventArgs)e).NewTextValue;
						break;
					case "Passcode":
						NewLicenseInfo.Passcode = GlobalFunctions.FormatPasscodeString(((TextChangedEventArgs)e).NewTextValue);
						// IsLoading is raised while the formatted passcode is written back into
						// the entry, so the resulting text-change event returns early instead of
						// formatting again and re-entering this handler.
						IsLoading = true;
						c.SetTextWithoutUpdate(NewLicenseInfo.Passcode);
						IsLoading = false;
						break;
				}
			}
		}

		private async void RegisterLicense(object sender, System.EventArgs e)
		{
			GlobalFunctions.CurrentDebugLogs.AddRecord($"{PageName}: Registering License");
			//Check webservice setup and continue based off of simple stuff
			if (CheckIfWebServiceSet(true))
			{
				//show a loading clock, call the server, do whatever and flush results directly back to the screen when its ready...
				ShowProgressBar(StudioMobile.Resx.AppResources.titlePleaseWait, StudioMobile.Resx.AppResources.msgValidatingLicense);
				SwQtMobileWebServiceClient client = SwQtMobileWebServiceClient.CreateServiceClient(GlobalFunctions.DataServiceInfo.WebServiceAddress, GlobalFunctions.DataServiceInfo.WebServicePort);
				try
				{
					SwQtMobileLicenseInformation result = await client.RegisterLicense(App.CurrentUserInfo.CustomerAccountNumberInt(), NewLicenseInfo, App.CurrentUserInfo);
					// A null result shows nothing to the user. Only the progress bar is hidden in
					// finally.
					if (result != null)
					{
						//errorCode checks
						if (result.DetailedErrorMessage.IsSet())
						{
							await DisplayAlert(StudioMobile.Resx.AppResources.titleErrorOccurred, result.DetailedErrorMessage.DisplayMessage, StudioMobile.Resx.AppResources.btnOK);
						}
						else
						{
							//write the results to the "saveFields" holder that were hooked in here for updating when pressed from settings page...
							App.CurrentLicenseInfo = result;
							// The new licence is persisted before the table is rebuilt from it.
							// IsValidated decides whether the rebuilt table shows licence details
							// or the sign-in and passcode entries.
							GlobalFunctions.SaveLicensingInfoToDatabase();
							LoadLicensingInfo(App.CurrentLicenseInfo.IsValidated);

							//Save email address and password into local database... (this had to wait for the response back from the webserver)
							if (_fromLogin)
							{
								// Credentials are stored only when the page was opened from login,
								// and only after the server has accepted the registration. The
								// password is stored encrypted.
								Models.AppSettings.InsertOrUpdateRecord("EmailAddress", NewLicenseInfo.EmailAddress);
								Models.AppSettings.InsertOrUpdateRecord("Password", EvdaVia.EvdaViaCryptoFunctions.EncryptData(NewLicenseInfo.Password));
							}
							//Remap allowed modules
							App.Permissions.BuildFromLicense(result);
							await DisplayAlert(StudioMobile.Resx.AppResources.titleLicensing, StudioMobile.Resx.AppResources.msgRegisterLicenseOK, StudioMobile.Resx.AppResources.btnOK);
						}
					}
				}
				catch (System.Exception ex)
				{
					GlobalFunctions.LogError("Register License", ex, "");
					// Any exception from the service call or the local save lands here. It is
					// logged and its message is shown, and finally still hides the progress bar.
					await DisplayAlert(StudioMobile.Resx.AppResources.titleErrorOccurred, ex.Message, StudioMobile.Resx.AppResources.btnOK);
				}
				finally
				{
					// The progress bar is hidden on success, on a server error, on a null result
					// and on an exception alike.
					HideProgressBar();
				}
			}
		}

		private async void UpdateLicense(object sender, System.EventArgs e)
		{
			GlobalFunctions.CurrentDebugLogs.AddRecord($"{PageName}: Updating License");
			if (CheckIfWebServiceSet(true))
			{
				//show a loading clock, call the server, do whatever and flush results directly back to the screen when its ready...
				ShowProgressBar(StudioMobile.Resx.AppResources.titlePleaseWait, StudioMobile.Resx.AppResources.msgUpdatingLicense);
				SwQtMobileWebServiceClient client = SwQtMobileWebServiceClient.CreateServiceClient(GlobalFunctions.DataServiceInfo.WebServiceAddress, GlobalFunctions.DataServiceInfo.WebServicePort);
				try
				{
					// Update and give-back send the current stored licence rather than
					// NewLicenseInfo, because the entry fields exist only in the unlicensed
					// layout.
					SwQtMobileLicenseInformation result = await client.UpdateLicense(App.CurrentUserInfo.CustomerAccountNumberInt(), App.CurrentUserInfo.UserID, App.CurrentLicenseInfo, App.CurrentUserInfo);
					if (result != null)
					{
						//errorCode checks
						if (result.DetailedErrorMessage.IsSet())
						{
							await DisplayAlert(StudioMobile.Resx.AppResources.titleErrorOccurred, result.DetailedErrorMessage.DisplayMessage, StudioMobile.Resx.AppResources.btnOK);
						}
						else
						{
							//write the results to the "saveFields" holder that were hooked in here for updating when pressed from settings page...
							App.CurrentLicenseInfo = result;
							GlobalFunctions.SaveLicensingInfoToDatabase();
							LoadLicensingInfo(App.CurrentLicenseInfo.IsValidated);
							//Remap allowed modules
							App.Permissions.BuildFromLicense(result);
							await DisplayAlert(StudioMobile.Resx.AppResources.titleLicensing, StudioMobile.Resx.AppResources.msgLicenseUpdated, StudioMobile.Resx.AppResources.btnOK);
						}
					}
				}
				catch (System.Exception ex)
				{
					GlobalFunctions.LogError("Update License", ex, "");
					await DisplayAlert(StudioMobile.Resx.AppResources.titleErrorOccurred, ex.Message, StudioMobile.Resx.AppResources.btnOK);
				}
				finally
				{
					HideProgressBar();
				}
			}
		}

		private async void GiveBackLicense(object sender, System.EventArgs e)
		{
			GlobalFunctions.CurrentDebugLogs.AddRecord($"{PageName}: Giving Back License");
			if (CheckIfWebServiceSet(true))
			{
				//show a loading clock, call the server, do whatever and flush results directly back to the screen when its ready...
				ShowProgressBar(StudioMobile.Resx.AppResources.titlePleaseWait, StudioMobile.Resx.AppResources.msgGivingBackLicense);
				SwQtMobileWebServiceClient client = SwQtMobileWebServiceClient.CreateServiceClient(GlobalFunctions.DataServiceInfo.WebServiceAddress, GlobalFunctions.DataServiceInfo.WebServicePort);
				try
				{
					SwQtMobileLicenseInformation result = await client.GiveBackLicense(App.CurrentUserInfo.CustomerAccountNumberInt(), App.CurrentUserInfo.UserID, App.CurrentLicenseInfo, App.CurrentUserInfo);
					if (result != null)
					{
						//errorCode checks
						if (result.DetailedErrorMessage.IsSet())
						{
							await DisplayAlert(StudioMobile.Resx.AppResources.titleErrorOccurred, result.DetailedErrorMessage.DisplayMessage, StudioMobile.Resx.AppResources.btnOK);
						}
						else
						{
							//write the results to the "saveFields" holder that were hooked in here for updating when pressed from settings page...
							App.CurrentLicenseInfo = result;
							GlobalFunctions.SaveLicensingInfoToDatabase();
							LoadLicensingInfo(App.CurrentLicenseInfo.IsValidated);
							//Remap allowed modules
							App.Permissions.BuildFromLicense(result);
							// The give-back code from the server is shown in the message. It is
							// also kept in CurrentLicenseInfo, so it reappears on the unlicensed
							// layout.
							await DisplayAlert(StudioMobile.Resx.AppResources.titleLicensing, string.Format(StudioMobile.Resx.AppResources.msgLicenseRemoved, result.LastGiveBackCode), StudioMobile.Resx.AppResources.btnOK);
						}
					}
				}
				catch (System.Exception ex)
				{
					GlobalFunctions.LogError("Give Back License", ex, "");
					await DisplayAlert(StudioMobile.Resx.AppResources.titleErrorOccurred, ex.Message, StudioMobile.Resx.AppResources.btnOK);
				}
				finally
				{
					HideProgressBar();
				}
			}
		}
	}
}
