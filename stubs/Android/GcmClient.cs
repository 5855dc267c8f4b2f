// Stand-in for Gcm.Client (Google Cloud Messaging for Xamarin.Android): registration and message
// delivery to the app's push service, with no Google servers. DeliverMessage is the device's side:
// it hands a push message to the app's receiver as Android does.
using System;
using System.Linq;
using Android.Content;

namespace Gcm.Client
{
    public abstract class GcmServiceBase
    {
        public string[] SenderIds { get; }

        protected GcmServiceBase(params string[] senderIds) { SenderIds = senderIds; }

        protected abstract void OnMessage(Context context, Intent intent);
        protected abstract void OnRegistered(Context context, string registrationId);
        protected abstract void OnUnRegistered(Context context, string registrationId);
        protected abstract void OnError(Context context, string errorId);

        internal void Message(Context context, Intent intent) => OnMessage(context, intent);
        internal void Registered(Context context, string registrationId) => OnRegistered(context, registrationId);
    }

    public abstract class GcmBroadcastReceiverBase<TService> where TService : GcmServiceBase, new()
    {
    }

    public static class GcmClient
    {
        public static Context Context { get; private set; }
        public static string[] SenderIds { get; private set; }
        public static string RegistrationId { get; private set; }

        /// <summary>
        /// Empty here, so it never rejects a device; Gcm.Client throws when the device cannot use
        /// GCM.
        /// </summary>
        public static void CheckDevice(Context context) { }

        public static void CheckManifest(Context context) => ReceiverType();

        public static void Register(Context context, params string[] senderIds)
        {
            var service = NewService();
            Context = context;
            SenderIds = senderIds;
            // The service hears of registration at once with a locally made id, while Gcm.Client
            // gets the id from Google's servers later.
            RegistrationId ??= "APA91" + Guid.NewGuid().ToString("N");
            service.Registered(context, RegistrationId);
        }

        public static void DeliverMessage(string text)
        {
            if (Context == null) throw new InvalidOperationException("The app has not registered for push messages.");
            NewService().Message(Context, new Intent().PutExtra("message", text));
        }

        // The receiver declared by the app, as Android finds it through the manifest.
        static Type ReceiverType()
        {
            var receiver = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
                .SelectMany(a => { try { return a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                .FirstOrDefault(t => !t.IsAbstract && t.BaseType is { IsGenericType: true } b && b.GetGenericTypeDefinition() == typeof(GcmBroadcastReceiverBase<>));
            return receiver ?? throw new Java.Lang.Exception("No GcmBroadcastReceiverBase receiver is declared in the manifest.");
        }

        static GcmServiceBase NewService() => (GcmServiceBase)Activator.CreateInstance(ReceiverType().BaseType.GetGenericArguments()[0]);
    }
}
