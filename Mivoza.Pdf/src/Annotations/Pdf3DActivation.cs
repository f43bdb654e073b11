using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations {

	/// <summary>
	/// Represents 3D activation dictionary.
	/// </summary>
	public class Pdf3DActivation : Pdf3DEntity {

		/// <summary>
		/// Initializes a new instance of the Pdf3DActivation class.
		/// </summary>
		public Pdf3DActivation() {
			ActivationMode = Pdf3DActivationMode.ExplicitActivation;
			ActivationState = Pdf3DActivationState.Live;
			DeactivationMode = Pdf3DDeactivationMode.PageInvisible;
			DeactivationState = Pdf3DDeactivationState.Uninstantiated;
			ShowToolbar = true;
			ShowUserInterface = false;
		}

		internal Pdf3DActivation(PdfCosDictionary cosDictionary)
			: base(cosDictionary) {

		}

		/// <summary>
		/// Gets or sets activation mode.
		/// </summary>
		public Pdf3DActivationMode ActivationMode {
			get {
				Pdf3DActivationMode mode = Pdf3DActivationMode.ExplicitActivation;
				string activation = CosDictionary.GetStringValue("/A", "");

				switch (activation) {
					case "/PO":
						mode = Pdf3DActivationMode.PageOpen;
						break;
					case "/PV":
						mode = Pdf3DActivationMode.PageVisible;
						break;
					case "/XA":
						mode = Pdf3DActivationMode.ExplicitActivation;
						break;
				}

				return mode;
			}
			set {
				string mode = "/XA";

				switch (value) {
					case Pdf3DActivationMode.PageOpen:
						mode = "/PO";
						break;
					case Pdf3DActivationMode.PageVisible:
						mode = "/PV";
						break;
				}

				CosDictionary[PdfNames.A] = PdfNames.GetMatchingName(mode);
			}
		}

		/// <summary>
		/// Gets or sets activation state.
		/// </summary>
		public Pdf3DActivationState ActivationState {
			get {
				string ais = CosDictionary.GetStringValue("/AIS", "/L");

				return ais == "/L" ? Pdf3DActivationState.Live : Pdf3DActivationState.Instantiated;
			}
			set {
				string ais = value == Pdf3DActivationState.Live ? "/L" : "/I";
				CosDictionary[PdfNames.AIS] = PdfNames.GetMatchingName(ais);
			}
		}

		/// <summary>
		/// Gets or sets deactivation mode.
		/// </summary>
		public Pdf3DDeactivationMode DeactivationMode {
			get {
				Pdf3DDeactivationMode mode = Pdf3DDeactivationMode.ExplicitDeactivation;
				string deactivation = CosDictionary.GetStringValue("/D", "");

				switch (deactivation) {
					case "/PC":
						mode = Pdf3DDeactivationMode.PageClose;
						break;
					case "/PI":
						mode = Pdf3DDeactivationMode.PageInvisible;
						break;
				}

				return mode;
			}
			set {
				string mode = "/XD";

				switch (value) {
					case Pdf3DDeactivationMode.PageClose:
						mode = "/PC";
						break;
					case Pdf3DDeactivationMode.PageInvisible:
						mode = "/PI";
						break;
				}

				CosDictionary[PdfNames.D] = PdfNames.GetMatchingName(mode);
			}
		}

		/// <summary>
		/// Gets or sets deactivation state.
		/// </summary>
		public Pdf3DDeactivationState DeactivationState {
			get {
				Pdf3DDeactivationState state = Pdf3DDeactivationState.Uninstantiated;
				string deactivation = CosDictionary.GetStringValue("/DIS", "");

				switch (deactivation) {
					case "/L":
						state = Pdf3DDeactivationState.Live;
						break;
					case "/I":
						state = Pdf3DDeactivationState.Instantiated;
						break;
				}

				return state;
			}
			set {
				string ais = "/U";

				switch (value) {
					case Pdf3DDeactivationState.Live:
						ais = "/L";
						break;
					case Pdf3DDeactivationState.Instantiated:
						ais = "/I";
						break;
				}

				CosDictionary[PdfNames.DIS] = PdfNames.GetMatchingName(ais);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether 3D media will display a toolbar within its annotation.
		/// </summary>
		public bool ShowToolbar {
			get {
				return CosDictionary.GetBoolValue("/TB", true);
			}
			set {
				CosDictionary[PdfNames.TB] = new PdfCosBoolean(value);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether 3D media will display a custom user interface within its annotation.
		/// </summary>
		public bool ShowUserInterface {
			get {
				return CosDictionary.GetBoolValue("/NP", true);
			}
			set {
				CosDictionary[PdfNames.NP] = new PdfCosBoolean(value);
			}
		}

	}

}
