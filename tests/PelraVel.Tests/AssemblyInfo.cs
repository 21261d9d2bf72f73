// Xamarin.Forms keeps the application, the platform and MessagingCenter in statics: one app at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
