using Android.Runtime;

// The phone finds the app's resource ids through this class, as Xamarin.Android does.
[assembly: ResourceDesigner("Droid.Resource", IsApplication = true)]
