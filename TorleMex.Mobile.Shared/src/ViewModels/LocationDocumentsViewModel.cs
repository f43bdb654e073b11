/*
 * Acts as a menu for one location's document categories. Each command opens another view model
 * with the stored location, except the chemical command, which sends a ChemicalDocumentParameter
 * carrying the location id and a chemical code of 0. Init must run before any command, since every
 * navigation reads _location.
 */
using System;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using TorleMex.Mobile.Model;
using TorleMex.Mobile.Model.Parameters;
using TorleMex.Mobile.Shared.Data.Repository;

namespace TorleMex.Mobile.Shared.ViewModels
{
	public class LocationDocumentsViewModel : NotificationMvxViewModel
	{
		private IMvxMessenger _messenger;
		private IUpdatingRepository _updatingRepository;
		private Location _location;

		public LocationDocumentsViewModel(IMvxMessenger messenger, IUpdatingRepository updatingRepository)
		{
			_updatingRepository = updatingRepository;
			_messenger = messenger;
		}

		public async void Init(Model.Location location)
		{
			
			// Only the stored location is used later, by the navigation commands.
			_location = location;
			var par = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>> { 
				new System.Collections.Generic.KeyValuePair<string, string> ("facilityId", location.Id.ToString ())
			};
		}

		public ICommand GoBack
		{
			get { return new MvxCommand(() => Close(this)); }
		}

		public ICommand ShowProgramDocuments
		{
			get { return new MvxCommand(() => ShowProgramDocumentsView()); }
		}

		private void ShowProgramDocumentsView()
		{
			
			ShowViewModel<ProgramDocumentsViewModel>(_location);
		}

		public ICommand ShowAssesmentDocuments
		{
			get { return new MvxCommand(() => ShowAssesmentDocumentsView()); }
		}

		private void ShowAssesmentDocumentsView()
		{
			ShowViewModel<QAAssesmentDocumentsViewModel>(_location);
		}

		public ICommand ShowChemicalDocuments
		{
			get { return new MvxCommand(() => ShowChemicalDocumentsView()); }
		}

		private void ShowChemicalDocumentsView()
		{
			ChemicalDocumentParameter param = new ChemicalDocumentParameter ();
			param.LocationId = _location.Id;
			param.ChemicalCode = 0;
			ShowViewModel<ChemicalDocumentsViewModel>(param);
		}


		public ICommand ShowEmployeeDocuments
		{
			get { return new MvxCommand(() => ShowEmployeeDocumentsView()); }
		}

		private void ShowEmployeeDocumentsView()
		{
			// Passes the whole Location, which EmployeeDocumentsViewModel.Init receives and uses
			// for its loads.
			ShowViewModel<EmployeeDocumentsViewModel>(_location);
		}

		public ICommand ShowReviewDocuments
		{
			get { return new MvxCommand(() => ShowReviewDocumentsView()); }
		}

		private void ShowReviewDocumentsView()
		{
			// Any exception from opening the review view is caught and dropped, so a failure
			// leaves the user on this screen with no message.
			try
			{
				ShowViewModel<ReviewDocumentViewModel>(_location);
			}
			catch (Exception)
			{
			}
		}
	}
}
