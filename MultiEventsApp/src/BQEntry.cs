/*
 * A Forms text entry with a black background and a bindable return-key type.
 */
using Xamarin.Forms;

namespace MultiEventsApp
{
	public class BQEntry : Entry
	{
		
		public BQEntry ()
		{
			BackgroundColor = Color.FromHex ("#000000");
		}

		public const string ReturnKeyPropertyName = "ReturnKeyType";

		public ReturnKeyTypes ReturnKeyType {
			get { return (ReturnKeyTypes)GetValue (ReturnKeyTypeProperty); }
			set { SetValue (ReturnKeyTypeProperty, value); }
		}

		/// <summary>
		/// Registered under ReturnKeyPropertyName, so bindings and change notices use that name; an
		/// entry that never sets it reports Done.
		/// </summary>
		public static readonly BindableProperty ReturnKeyTypeProperty = BindableProperty.Create (ReturnKeyPropertyName, typeof(ReturnKeyTypes), typeof(BQEntry), ReturnKeyTypes.Done);
	}
}
