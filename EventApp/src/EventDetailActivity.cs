/*
 * Shows one locally stored event and lets the user join it. OnCreate reads the event id from the
 * launching intent and loads the event and app records from the local database in InitFields.
 * BindData then themes and fills the views, and the back and join clicks are wired last. When the
 * event has valid coordinates, InitMap adds a map fragment; once the map is ready, OnMapReady
 * centres it on the shared _latLng. Joining calls the change-event API on a background task, saves
 * the new session token and event selection, runs welcome-points gamification, and opens either
 * the interest screen or the start page.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using Bumptech.Glide;
using EventApp.CustomAndHud;
using EventApp.HelperClasses;
using EventApp.Models;
using RenleDex.Standard.Api;
using RenleDex.Standard.DB;
using RenleDex.Standard.Analytics;
using RenleDex.Standard.HelperClasses;
using RenleDex.Standard.Model;
using Refractored.Controls;
using EventApp.Core.Gamification;
using System.Linq;
using System.Collections.Generic;
using EventApp.Core.HelperClasses.APICalls;
using EventApp.Core.HelperClasses;

namespace EventApp
{
    /// <summary>
    /// Locks the screen to portrait, resizes the layout for the soft keyboard and keeps the
    /// activity closed to other apps. The activity itself is the map-ready callback and the camera
    /// listener for its own map.
    /// </summary>
    [Activity(Label = "EventDetailActivityy", ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustResize, Exported = false, Theme = "@style/TransparentStatusBar")]
    public class EventDetailActivity : FragmentActivity, IOnMapReadyCallback, GoogleMap.IOnCameraMoveListener, GoogleMap.IOnCameraIdleListener
    {
        /// <summary>
        /// Event id taken from the intent extra; 0 counts as missing and makes InitFields stop.
        /// </summary>
        int _selectedEventId = 0;
        /// <summary>
        /// Current app id; every secure-storage key here is built from it through
        /// GetFormattedAppString, so stored values stay separate per app.
        /// </summary>
        int _appId = 0;
        /// <summary>
        /// Event read from the local list; BindData and OnMapReady check it for null because
        /// InitFields can stop before setting it.
        /// </summary>
        AllEvents _selectedEventInfo;
        /// <summary>
        /// App record that supplies the colour profile and the start-screen background image or
        /// colours.
        /// </summary>
        ApplicationInformation _applicationInfo;
        ConstraintLayout _imageContainerView, _parentConstraintView;
        CircleImageView _appLogoImageView;
        TextView _eventDescriptionTextView, _aboutTitleTextView, _titleTextView, _dateAndTimeTextView, _cityTextView, _streetAddressTextView, _locationTitleTextView, _txtBackIcon;
        Android.Widget.ImageView _calanderIconImageView, _backgroundImageView, _emptyIconImageView;
        ScrollView _cardScrollView;
        Button _joinButton;
        FragmentContainerView _mapFragmentView;
        SupportMapFragment _mapFragment;
        /// <summary>
        /// Event position, written only by InitMap and read later by OnMapReady, which runs only
        /// after InitMap has registered it.
        /// </summary>
        LatLng _latLng;
        /// <summary>
        /// Set to true after a join succeeds; it is public and static, so it outlives this activity
        /// instance.
        /// </summary>
        public static bool speakJoinEvent = false;
        /// <summary>
        /// Session token sent to the API, replaced by the SessionIdentifier of each ChangeEvent
        /// response; the event code is sent with it.
        /// </summary>
        string _authToken = string.Empty, _selectedEventCode = string.Empty;

        /// <summary>
        /// The order matters: InitFields must find the views before BindData uses them, and
        /// AttachClicks runs only if binding finished, so a failure leaves the page without click
        /// handlers instead of crashing.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Util.SetStatusBarColorTransparent(this);
            SetContentView(Resource.Layout.event_detail_layout);
            try
            {
                InitFields();
                BindData();
                AttachClicks();
            }
            catch(Exception exc)
            {
                ExtensionHelper.PrintWithDetails(exc);
            }
        }

        /// <summary>
        /// Reads stored app state and the event, resets the list filter keys and finds the views,
        /// waiting synchronously on each .Result. Any throw, including the three explicit checks,
        /// is caught here and only logged. A missing id, event or app record therefore leaves the
        /// later fields and every view null; BindData then throws on its first line, and OnCreate's
        /// catch absorbs it.
        /// </summary>
        void InitFields()
        {
            try
            {
                _appId = AndroidSecureStorage.GetInstance().GetCurrentAppId().Result;
                _authToken = AndroidSecureStorage.GetInstance().GetString(AndroidSecureStorage.GetFormattedAppString(_appId, "AuthToken")).Result;
                // The filter is reset to "1" and the interest and tag selections are cleared each
                // time this screen is created.
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "ChooseFilter"), "1");
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "SelectedInterests"), string.Empty);
                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "SelectedTags"), string.Empty);

                _selectedEventId = Intent.GetIntExtra(IntentConstants.EVENT_ID, 0);
                if (_selectedEventId == 0)
                {
                    throw new Exception("Event Id is 0");
                }
                // The event comes from the locally stored event list, not from the server.
                _selectedEventInfo = EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(_selectedEventId).Result;
                if (_selectedEventInfo == null)
                {
                    throw new Exception("Event info is null");
                }

                // The code is kept apart because ChangeEvent and the stored GlobalEventCode both
                // need it.
                _selectedEventCode = _selectedEventInfo.EventCode;
                _applicationInfo = RenleDexSQLClient.GetInstance(Util.DBManagerParams).GetRecordById<ApplicationInformation>(_appId).Result;
                if (_applicationInfo == null)
                {
                    throw new Exception("App info is null");
                }
                InitViews();
            }
            catch(Exception exc)
            {
                Console.WriteLine("Exception stackTrace1: " + exc.StackTrace);
            }
        }

        void InitViews()
        {
            _emptyIconImageView = FindViewById<Android.Widget.ImageView>(Resource.Id.emptyIconImageView);
            _backgroundImageView = FindViewById<Android.Widget.ImageView>(Resource.Id.backgroundImageView);
            _txtBackIcon = FindViewById<TextView>(Resource.Id.txtBackIcon);
            _parentConstraintView = FindViewById<ConstraintLayout>(Resource.Id.parentConstraintView);
            _imageContainerView = FindViewById<ConstraintLayout>(Resource.Id.imageContainerView);
            _appLogoImageView = FindViewById<CircleImageView>(Resource.Id.appLogoImageView);
            _calanderIconImageView = FindViewById<ImageView>(Resource.Id.calanderIconImageView);
            _titleTextView = FindViewById<TextView>(Resource.Id.titleTextView);
            _dateAndTimeTextView = FindViewById<TextView>(Resource.Id.dateAndTimeTextView);
            _cardScrollView = FindViewById<ScrollView>(Resource.Id.cardScrollView);
            _locationTitleTextView = FindViewById<TextView>(Resource.Id.locationTitleTextView);
            _streetAddressTextView = FindViewById<TextView>(Resource.Id.streetAddressTextView);
            _cityTextView = FindViewById<TextView>(Resource.Id.cityTextView);
            _aboutTitleTextView = FindViewById<TextView>(Resource.Id.aboutTitleTextView);
            _eventDescriptionTextView = FindViewById<TextView>(Resource.Id.eventDescriptionTextView);
            _joinButton = FindViewById<Button>(Resource.Id.joinButton);
            _mapFragmentView = FindViewById<FragmentContainerView>(Resource.Id.mapFragmentView);
        }

        /// <summary>
        /// Applies the app's colours first and then the event data. Each event section is made
        /// visible only when its data is present. A colour string that Color.ParseColor cannot read
        /// throws here and ends binding through OnCreate's catch.
        /// </summary>
        void BindData()
        {
            _txtBackIcon.SetTypeface(FontFactory.GetFontAwesome(this), TypefaceStyle.Normal);
            // Sets the back glyph, which needs the Font Awesome typeface applied just above.
            _txtBackIcon.Text = "\uF104";

            // Rounded backdrop for the calendar icon, used when the event has no logo; a 100 px
            // radius rounds small containers fully at the ends.
            var gd = new GradientDrawable();
            gd.SetShape(ShapeType.Rectangle);
            gd.SetCornerRadius(100);
            
            if (_applicationInfo != null)
            {
                // Contrast rule: when the top-nav background is light, the button text takes that
                // light colour on a tint of the foreground colour; when it is dark, the two swap.
                // Example: a white background with a navy foreground gives white text on a navy
                // button, and a navy backdrop behind a white calendar icon.
                if (!Util.IsColorDark(Color.ParseColor(_applicationInfo.colorProfile.TopNavBackgroundColor)))
                {
                    _joinButton.SetTextColor(Color.ParseColor(_applicationInfo.colorProfile.TopNavBackgroundColor));
                    _joinButton.Background.SetTint(Color.ParseColor(_applicationInfo.colorProfile.TopNavForegroundColor));
                    gd.SetColor(Color.ParseColor(_applicationInfo.colorProfile.TopNavForegroundColor));
                    gd.SetStroke(3, Color.ParseColor(_applicationInfo.colorProfile.TopNavForegroundColor));
                    _calanderIconImageView.SetColorFilter(new PorterDuffColorFilter(Color.ParseColor(_applicationInfo.colorProfile.TopNavBackgroundColor), PorterDuff.Mode.SrcIn));
                }
                else
                {
                    _joinButton.SetTextColor(Color.ParseColor(_applicationInfo.colorProfile.TopNavForegroundColor));
                    _joinButton.Background.SetTint(Color.ParseColor(_applicationInfo.colorProfile.TopNavBackgroundColor));
                    gd.SetStroke(3, Color.ParseColor(_applicationInfo.colorProfile.TopNavBackgroundColor));
                    gd.SetColor(Color.ParseColor(_applicationInfo.colorProfile.TopNavBackgroundColor));
                    _calanderIconImageView.SetColorFilter(new PorterDuffColorFilter(Color.ParseColor(_applicationInfo.colorProfile.TopNavForegroundColor), PorterDuff.Mode.SrcIn));
                }
                // A background image takes precedence; the back icon, title and date then use the
                // fixed textForegroundColor resource instead of profile colours.
                if (ExtensionHelper.IsValidString(_applicationInfo.startBackgroundImageUri))
                {
                    _backgroundImageView.Visibility = ViewStates.Visible;
                    Glide.With(this).Load(_applicationInfo.startBackgroundImageUri).Into(_backgroundImageView);
                    _txtBackIcon.SetTextColor(Util.GetColorEx(this, Resource.Color.textForegroundColor));
                    _titleTextView.SetTextColor(Util.GetColorEx(this, Resource.Color.textForegroundColor));
                    _dateAndTimeTextView.SetTextColor(Util.GetColorEx(this, Resource.Color.textForegroundColor));
                }
                else
                {
                    // Without an image, the start colours apply only when both are present and not
                    // both "#000000". For example, "#000000" with "#FFFFFF" is applied, but two
                    // "#000000" values leave the layout colours unchanged.
                    if (ExtensionHelper.IsValidString(_applicationInfo.startBackgroundColor) && (ExtensionHelper.IsValidString(_applicationInfo.startForegroundColor)))
                    {
                        if (_applicationInfo.startBackgroundColor != "#000000" || _applicationInfo.startForegroundColor != "#000000")
                        {
                            _parentConstraintView.SetBackgroundColor(Color.ParseColor(_applicationInfo.startBackgroundColor));
                            _txtBackIcon.SetTextColor(Color.ParseColor(_applicationInfo.startForegroundColor));
                            _titleTextView.SetTextColor(Color.ParseColor(_applicationInfo.startForegroundColor));
                            _dateAndTimeTextView.SetTextColor(Color.ParseColor(_applicationInfo.startForegroundColor));
                        }
                    }
                    // The status bar light or dark mode is adjusted only on this no-image path.
                    Util.StatusBarColorLightDarkMode(this);
                }
            }
            if (_selectedEventInfo != null)
            {
                if (ExtensionHelper.IsValidString(_selectedEventInfo.ListLogoUrl) && _selectedEventInfo.ListLogoUrl.Contains("https://"))
                {
                    _appLogoImageView.Visibility = ViewStates.Visible;
                    Glide.With(this).Load(_selectedEventInfo.ListLogoUrl).Into(_appLogoImageView);
                }
                else
                {
                    _calanderIconImageView.Visibility = ViewStates.Visible;
                    _imageContainerView.Background = gd;
                }
                if (ExtensionHelper.IsValidString(_selectedEventInfo.Name))
                {
                    _titleTextView.Visibility = ViewStates.Visible;
                    _titleTextView.Text = _selectedEventInfo.Name;
                }
                // The date range appears only when both dates exist and neither equals
                // DateTime.MinValue, which this check treats as unset.
                if (_selectedEventInfo.StartDate.HasValue && _selectedEventInfo.EndDate.HasValue)
                {
                    if (_selectedEventInfo.StartDate.Value != DateTime.MinValue && _selectedEventInfo.EndDate.Value != DateTime.MinValue)
                    {
                        _dateAndTimeTextView.Visibility = ViewStates.Visible;
                        _dateAndTimeTextView.Text = DateTimeStandardFormatsHelper.Instance.GetEventDetailDateTime(_selectedEventInfo.StartDate.Value, _selectedEventInfo.EndDate.Value);
                    }
                } 
                // The location heading shows if either the address or the city exists; each line
                // below it then shows on its own.
                if (ExtensionHelper.IsValidString(_selectedEventInfo.Address) || ExtensionHelper.IsValidString(_selectedEventInfo.City))
                {
                    _locationTitleTextView.Visibility = ViewStates.Visible;
                    if (ExtensionHelper.IsValidString(_selectedEventInfo.Address))
                    {
                        _streetAddressTextView.Visibility = ViewStates.Visible;
                        _streetAddressTextView.Text = _selectedEventInfo.Address;
                    }
                    if (ExtensionHelper.IsValidString(_selectedEventInfo.City))
                    {
                        _cityTextView.Visibility = ViewStates.Visible;
                        _cityTextView.Text = _selectedEventInfo.City;
                    }
                }
                if (ExtensionHelper.IsValidString(_selectedEventInfo.Description))
                {
                    _aboutTitleTextView.Visibility = ViewStates.Visible;
                    _eventDescriptionTextView.Visibility = ViewStates.Visible;
                    _eventDescriptionTextView.Text = _selectedEventInfo.Description;
                }
                // The map is shown and created only for coordinates that pass IsValidLatLang.
                if (ValidateHelper.IsValidLatLang(_selectedEventInfo.Latitude, _selectedEventInfo.Longitude))
                {
                    _mapFragmentView.Visibility = ViewStates.Visible;
                    InitMap(_selectedEventInfo.Latitude, _selectedEventInfo.Longitude);
                }
                // With no address, city, description or valid position, the empty-state icon
                // replaces the scroll view; the title and date set above are left as they are.
                if(ExtensionHelper.IsValidString(_selectedEventInfo.Address) == false && ExtensionHelper.IsValidString(_selectedEventInfo.City) == false && ExtensionHelper.IsValidString(_selectedEventInfo.Description) == false && ValidateHelper.IsValidLatLang(_selectedEventInfo.Latitude, _selectedEventInfo.Longitude) ==false)
                {
                    _emptyIconImageView.Visibility = ViewStates.Visible;
                    _cardScrollView.Visibility = ViewStates.Gone;
                }
            }
        }

        /// <summary>
        /// Builds the map fragment in code and adds it to mapFragmentView. GetMapAsync is
        /// registered before the commit and calls OnMapReady once the map is usable. The position
        /// goes into _latLng because that callback receives only the map.
        /// </summary>
        void InitMap(double lat, double lng)
        {
            // Chooses the latest renderer before any map in this activity is created.
            MapsInitializer.Initialize(this, MapsInitializer.Renderer.Latest, null);
            _latLng = new LatLng(lat, lng);
            var options = new GoogleMapOptions();
            // Uses a normal road map with no zoom buttons and a compass enabled.
            options.InvokeMapType(GoogleMap.MapTypeNormal);
            options.InvokeZoomControlsEnabled(false);
            options.InvokeCompassEnabled(true);
            _mapFragment = SupportMapFragment.NewInstance(options);
            _mapFragment.GetMapAsync(this);
            SupportFragmentManager.BeginTransaction().Add(Resource.Id.mapFragmentView, _mapFragment).Commit();
        }

        /// <summary>
        /// Handlers are attached once; OnCreate calls this only after binding succeeds.
        /// </summary>
        void AttachClicks()
        {
            _txtBackIcon.Click += TxtBackIcon_Click;
            _joinButton.Click += JoinButton_Click;
        }

        void TxtBackIcon_Click(object sender, EventArgs e)
        {
            // The back glyph acts as system back, then replaces the exit animation with a slide
            // down.
            OnBackPressed();
            OverridePendingTransition(Resource.Animation.no_animation, Resource.Animation.slide_down);
        }

        void JoinButton_Click(object sender, EventArgs e)
        {
            JoinButtonClick();
        }

        /// <summary>
        /// With a network connection, shows a progress dialog and runs the request inside Task.Run.
        /// Without one, it offers a retry that re-enters through HandleJoinButtonClick. The method
        /// is async void, so no caller observes its exceptions; the outer catch only logs setup
        /// failures.
        /// </summary>
        async void JoinButtonClick()
        {
            try
            {
                // Program times are set not to show in the local time zone before the join starts.
                Utils.ShowProgramsInLocalTimeZone = false;
                Intent register = new Intent("com.renledexevent.killpip");
                this.SendBroadcast(register);  //kill any pip that is running
                // The network is checked first, so the offline path never shows the progress
                // dialog.
                if (Networking.IsNetworkAvailable(this))
                {
                    CustomAndHudDialog.Shared.Show(this, Resources.GetString(Resource.String.joinEventPleaseWait));
                    // The request and the storage work after it run on a thread-pool thread;
                    // screen changes go back through RunOnUiThread.
                    await Task.Run(async () =>
                    {
                        try
                        {
                            // The event id is sent as a string, and the device type as the enum
                            // name "android".
                            var changeEvent = await EventsAPI.GetInstance(Util.DBManagerParams)
                                .ChangeEvent(_authToken, Convert.ToString(_selectedEventId), _selectedEventCode, DeviceType.android.ToString());
                            try
                            {
                                // A null response (the server could not be reached) shows the
                                // general error. The finally block still dismisses the progress
                                // dialog, and the user stays on this screen to join again.
                                if (changeEvent == null)
                                {
                                    DialogHelper.ShowSuccessMsg(this, "OK", Util.GetErrorMessage(this, null), null, false);
                                    return;
                                }
                                // The token is overwritten from the response before validity is
                                // checked, so on the failure path _authToken holds whatever
                                // SessionIdentifier came back.
                                _authToken = changeEvent.SessionIdentifier;
                                // Success needs Valid, a non-empty session token and an empty
                                // error message; if any one fails, the error dialog path runs.
                                if (changeEvent.Valid && ExtensionHelper.IsValidString(_authToken) && !ExtensionHelper.IsValidString(changeEvent.ErrorMessage))
                                {
                                    // The new token is stored per app; launcher builds also copy
                                    // it into the launcher's record for this app.
                                    AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "AuthToken"), _authToken);
                                    if (Utils.IsLauncherApp())
                                    {
                                        RenleDex.LauncherLib.LauncherApp.getInstance().UpdateMyAppAuthTokenInDB(Convert.ToString(_appId), _authToken);
                                    }
                                    // The joined event becomes the app's global selection, and a
                                    // null code is stored as an empty string.
                                    AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "GlobalEventId"), _selectedEventId.ToString());
                                    AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "GlobalEventCode"), _selectedEventCode ?? string.Empty);
                                    var culture = new CultureInfo("en-US");
                                    DateTimeFormatInfo dateTimeFormat = culture.DateTimeFormat;
                                    // The refresh stamp uses the en-US "f" pattern (full date,
                                    // short time), so its text does not depend on the device
                                    // culture.
                                    AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "LastRefreshMenuTime"), DateTime.Now.ToString("f", dateTimeFormat));
                                    AnalyticsClient.Instance.TrackChangeEvent(_selectedEventId, _authToken);
                                    // The event is read again after the join; its language code
                                    // switches the locale, and its check-in flag is stored under
                                    // an event-scoped key.
                                    var eventInfo = EventSQLClient.GetInstance(Util.DBManagerParams).GetEventFromEventList(_selectedEventId).Result;
                                    EventHelper.UpdateParticipantGroups(eventInfo);
                                    LocaleHelper.changeLanguage(eventInfo.LanguageCode);
                                    AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedEventString(_appId, Convert.ToString(eventInfo.Id), "IsCheckIn"), Convert.ToString(eventInfo.IsCheckedIn));
                                    // A Utility row for this event is saved when GetUtility has
                                    // none for it yet.
                                    if(SQLClient.getInstance().GetUtility(_selectedEventId)?.Any() != true)
                                    {
                                        Models.Utility utility = new Models.Utility() { eventId = _selectedEventId };
                                        SQLClient.getInstance().SaveUtility(utility);
                                    }
                                    // The program and dialogue list positions are reset to 0 for
                                    // the newly joined event.
                                    Utils.programComeBackPosition = 0;
                                    Utils.MyProgramComeBackPosition = 0;
                                    Utils.programPos = 0;
                                    Utils.MyprogramPos = 0;
                                    Utils.DialogueComeBackPosition = 0;

                                    // Gamification runs only when it is enabled for this event.
                                    // Rules are refreshed first using
                                    // GamificationLastModifiedDate, then the welcome-points
                                    // decision is made.
                                    if (GamificationClass.Instance.GetIfGamificationEnabled(_selectedEventId))
                                    {
                                        await GamificationClass.Instance.HandleGamificationChanged(eventInfo.GamificationLastModifiedDate, _authToken, _selectedEventId);

                                        // Only WelcomePoints rules are kept, and the first of them
                                        // decides.
                                        List<EventGamificationRule> gamificationRules = SQLClient.getInstance().GetEventGamificationRules(_selectedEventId).Where(x=>x.RuleId == (int)GamificationRule.WelcomePoints).ToList();
                                        EventGamificationRule welcomeRule = null;
                                        if(gamificationRules != null && gamificationRules.Count > 0)
                                        {
                                            welcomeRule = gamificationRules.FirstOrDefault();
                                            // Welcome points are suppressed only when the rule's
                                            // frequency is "1" and a point record for it already
                                            // exists. Frequency "1" with an existing record gives
                                            // false; frequency "2" gives true even with a record.
                                            // With no welcome rule, ShowWelcomePoints keeps its
                                            // previous static value.
                                            if (welcomeRule!=null && welcomeRule.Frequency.Trim()=="1" && SQLClient.getInstance().GetParticipantEventPoint((int)GamificationRule.WelcomePoints, _selectedEventId) != null)
                                            {
                                                GamificationClass.ShowWelcomePoints = false;
                                            }
                                            else
                                            {
                                                GamificationClass.ShowWelcomePoints = true;
                                            }
                                        }

                                        if (GamificationClass.ShowWelcomePoints)
                                        {
                                            // Saves the welcome points, flagged as such, under the
                                            // new session token.
                                            GamificationClass.Instance.SavePointsToDB((int)GamificationRule.WelcomePoints, _selectedEventId, _authToken, isWelcomePoints: true);
                                        }
                                    }

                                    // Interests are fetched with the new token. A non-empty list
                                    // opens InterestActivity; a null or empty list sets the slider
                                    // flag and opens the start page chosen for "AddEvent". Both
                                    // routes slide up.
                                    await ParticipantsAPI.GetInstance(Util.DBManagerParams).GetInterests(_authToken, _selectedEventId).ContinueWith(response =>
                                    {
                                        List<Interest> interestsList = response.Result;
                                        RunOnUiThread(() =>
                                        {
                                            if (interestsList?.Any() == true)
                                            {
                                                StartActivity(typeof(InterestActivity));
                                            }
                                            else
                                            {
                                                Utils.showSlider = true;
                                                StartActivity(Util.NavigateStartPage(this, "AddEvent"));
                                            }
                                            OverridePendingTransition(Resource.Animation.slide_up, Resource.Animation.none);
                                        });
                                    }
                                    );
                                    // Set only after the interest continuation has been awaited.
                                    speakJoinEvent = true;
                                }
                                else
                                {
                                    // The error message is kept so the dialog callback can branch
                                    // on it after the user taps OK.
                                    var apiErrorMsg = changeEvent.ErrorMessage;
                                    DialogHelper.ShowSuccessMsg(this, "OK", Util.GetErrorMessage(this, apiErrorMsg), (_) =>
                                    {
                                        RunOnUiThread(() =>
                                        {
                                            // "Auth_InvalidAppCode" deletes the local event and
                                            // clears the stored global event id and code; every
                                            // error then goes back.
                                            if (apiErrorMsg == "Auth_InvalidAppCode")
                                            {
                                                EventSQLClient.GetInstance(Util.DBManagerParams).DeleteRecord(_selectedEventInfo);
                                                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "GlobalEventId"), "");
                                                AndroidSecureStorage.GetInstance().SetString(AndroidSecureStorage.GetFormattedAppString(_appId, "GlobalEventCode"), "");
                                            }
                                            OnBackPressed();
                                        });
                                    }, false);
                                }
                            }
                            catch (Exception exc)
                            {
                                // Failures after the response is read are only logged; the finally
                                // below still dismisses the dialog.
                                Console.WriteLine("Exception stackTrace2: " + exc.StackTrace);
                            }
                        }
                        catch (Exception exc)
                        {
                            // Request failures are logged and shown with the general error
                            // message.
                            Console.WriteLine("Exception stackTrace3: " + exc.StackTrace);
                            DialogHelper.ShowSuccessMsg(this, "OK", Util.GetErrorMessage(this, null), null, false);
                        }
                        finally
                        {
                            // Dismiss runs on every path, including the early return for a null
                            // response.
                            CustomAndHudDialog.Shared.Dismiss();
                        }
                    });
                }
                else
                {
                    // Offline: offers retry or cancel, and the choice is passed to
                    // HandleJoinButtonClick.
                    DialogHelper.RetryOrCancel(this, Resources.GetString(Resource.String.errorNoInternetConnection), Resources.GetString(Resource.String.generalRetry), Resources.GetString(Resource.String.generalCancel), HandleJoinButtonClick);
                }
            }
            catch (Exception exc)
            {
                Console.WriteLine("Exception stackTrace4: " + exc.StackTrace);
            }
        }

        /// <summary>
        /// Receives the retry dialog's choice: true repeats the whole join, including the network
        /// check, and false does nothing.
        /// </summary>
        public void HandleJoinButtonClick(bool isClick)
        {
            try
            {
                if (isClick)
                {
                    JoinButtonClick();
                }
            }
            catch(Exception exc)
            {
                Console.WriteLine("Exception stackTrace: " + exc.StackTrace);
            }
        }
        /// <summary>
        /// Adds a marker titled with the address when the event is loaded, registers this activity
        /// for camera events, and jumps to _latLng at zoom 17 without animating.
        /// </summary>
        public void OnMapReady(GoogleMap googleMap)
        {
            var markerOptions = new MarkerOptions();
            if (_selectedEventInfo != null)
            {
                markerOptions.SetPosition(_latLng);
                markerOptions.SetTitle(_selectedEventInfo.Address);
                googleMap.AddMarker(markerOptions);
            }
            googleMap.SetOnCameraMoveListener(this);
            googleMap.SetOnCameraIdleListener(this);
            var cameraUpdate = CameraUpdateFactory.NewLatLngZoom(_latLng, 17);
            googleMap.MoveCamera(cameraUpdate);
        }

        /// <summary>
        /// While the camera moves, asks the map view's parent and its ancestors not to intercept
        /// touch events, so a surrounding scrolling container does not take the drag; the null
        /// checks make this a no-op when the view is not attached.
        /// </summary>
        public void OnCameraMove()
        {
            _mapFragment.View?.Parent?.RequestDisallowInterceptTouchEvent(true);
        }

        /// <summary>
        /// The same request is repeated when the camera comes to rest.
        /// </summary>
        public void OnCameraIdle()
        {
            _mapFragment.View?.Parent?.RequestDisallowInterceptTouchEvent(true);
        }
    }
}
