// Stand-in for Mono.Android's Android.Content.Context: the view services (layout inflater, soft keyboard).
namespace Android.Content
{
    public abstract partial class Context
    {
        public const string LayoutInflaterService = "layout_inflater";

        static readonly bool viewServicesRegistered =
            RegisterSystemService(LayoutInflaterService, c => Android.Views.LayoutInflater.From(c))
            && RegisterSystemService(InputMethodService, c => Android.Views.InputMethods.InputMethodManager.Instance);
    }
}
