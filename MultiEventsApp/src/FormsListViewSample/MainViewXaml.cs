/*
 * An empty content page; its constructor adds no content.
 */
using Xamarin.Forms;

namespace FormsListViewSample
{
    public class MainViewXaml : ContentPage
    {
        public MainViewXaml()
        {
        }
    }
}
