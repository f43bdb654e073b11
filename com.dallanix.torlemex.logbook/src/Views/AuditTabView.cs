/*
 * Builds the tabbed audit screen. It adds detail, questions, notes and instructions tabs, each
 * backed by an activity created for a child view model of the audit tab view model. Tabs are added
 * once IsEnabled is true, either when the view model is set or later through a PropertyChanged
 * notification. On resume and on every tab change, it copies the current top activity's view model
 * into CurrentViewModel. Back is routed to the GoBack command, and both event subscriptions are
 * removed in OnDestroy.
 */
using System.ComponentModel;
using Android.App;
using Android.Views;
using Android.Widget;
using Android.Content.PM;
using com.dallanix.torlemex.logbook.Platform.Activities;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Droid.Platform;
using MvvmCross.Droid.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.Droid.Platform;
using TorleMex.Mobile.Shared;
using Android.Content;

namespace com.dallanix.torlemex.logbook.Views
{
    [Activity(Label = "AuditTab", Theme = "@android:style/Theme.Holo.Light", ConfigurationChanges=(ConfigChanges.KeyboardHidden | ConfigChanges.ScreenSize | ConfigChanges.Orientation))]
    public class AuditTabView : NotificationMvxTabActivity
    {
        /// <summary>
        /// TabSpec objects from the last AddTabs call; specGroups is reused for the questions,
        /// notes and instructions specs.
        /// </summary>
        private TabHost.TabSpec specGroups;
        private TabHost.TabSpec specDetails;

        /// <summary>
        /// Guards AddTabs so the four tabs are created at most once per activity instance.
        /// </summary>
        private bool tabsAdded;

        /// <summary>
        /// Null when ViewModel is not an AuditTabViewModel; every member below uses it without a
        /// check.
        /// </summary>
        protected AuditTabViewModel AuditTabViewModel => ViewModel as AuditTabViewModel;

        /// <summary>
        /// After a resume, the top activity may be a tab's child, so CurrentViewModel is refreshed
        /// here.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            SetActiveViewModel();
        }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            RequestWindowFeature(WindowFeatures.NoTitle);
            SetContentView(Resource.Layout.activity_audittabsview);

            // Subscribed so tabs can be added later when IsEnabled turns true; removed again in
            // OnDestroy.
            AuditTabViewModel.PropertyChanged += PropertyChanged;

            TabHost.TabChanged += TabChanged;

            // If IsEnabled is already true, the tabs are built immediately; otherwise
            // PropertyChanged adds them later.
            if (AuditTabViewModel.IsEnabled)
                AddTabs();
        }

        /// <summary>
        /// Only an IsEnabled change that leaves it true adds tabs; becoming false removes none
        /// already added.
        /// </summary>
        private void PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(AuditTabViewModel.IsEnabled))
            {
                if (AuditTabViewModel.IsEnabled)
                    AddTabs();
            }
        }

        /// <summary>
        /// Called from OnViewModelSet and from every IsEnabled notification. For example, if
        /// IsEnabled goes false and then true again, the second call returns at the guard, so no
        /// duplicate tabs appear.
        /// </summary>
        void AddTabs()
        {
            if (tabsAdded)
                return;

            tabsAdded = true;

            // Tab order is detail, questions, notes, instructions; each tab's content is an intent
            // for the matching child view model.
            specDetails = TabHost.NewTabSpec("detail");
            specDetails = specDetails.SetIndicator("Details *");
            specDetails.SetContent(this.CreateIntentFor(AuditTabViewModel.Detail));
            TabHost.AddTab(specDetails);

            specGroups = TabHost.NewTabSpec("groups");
            specGroups.SetIndicator("Questions *");
            specGroups.SetContent(this.CreateIntentFor(AuditTabViewModel.Groups));
            TabHost.AddTab(specGroups);

            specGroups = TabHost.NewTabSpec("notes");
            specGroups.SetIndicator("Notes *");
            specGroups.SetContent(this.CreateIntentFor(AuditTabViewModel.Notes));
            TabHost.AddTab(specGroups);

            specGroups = TabHost.NewTabSpec("instructions");
            specGroups.SetIndicator("Instructions");
            specGroups.SetContent(this.CreateIntentFor(AuditTabViewModel.Instructions));
            TabHost.AddTab(specGroups);
        }

        /// <summary>
        /// Back is consumed and sent to GoBack, so the activity is not finished by Android's
        /// default handling.
        /// </summary>
        public override bool OnKeyDown(Android.Views.Keycode keyCode, Android.Views.KeyEvent e)
        {
            if (keyCode == Keycode.Back)
            {
                AuditTabViewModel.GoBack.Execute(null);
                return true;
            }
            else
                return base.OnKeyDown(keyCode, e);
        }

        private void TabChanged(object sender, TabHost.TabChangeEventArgs e)
        {
            SetActiveViewModel();
        }

        /// <summary>
        /// Unsubscribing stops the view model from holding this destroyed activity through its
        /// event handlers.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            TabHost.TabChanged -= TabChanged;
            this.AuditTabViewModel.PropertyChanged -= PropertyChanged;
        }

        /// <summary>
        /// Resolves whichever activity MvvmCross tracks as topmost. If it is an IMvxView, its view
        /// model becomes CurrentViewModel; otherwise CurrentViewModel keeps its previous value.
        /// </summary>
        void SetActiveViewModel()
        {
            var activeView = Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity as IMvxView;
            if (activeView != null)
                AuditTabViewModel.CurrentViewModel = activeView.ViewModel;
        }
    }
}
