/*
 * Three business-area values: RetailStore, SSO and RetailField.
 */
using MultiEventsApp;
using MultiEventsApp.Helpers;
using Xamarin.Forms;


namespace MultiEventsApp
{
    public enum BusinessAreaType
    {
        RetailStore,
        SSO,
        RetailField
    }
}
