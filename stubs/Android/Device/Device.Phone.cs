// Stand-in for the phone's telephony and its own data: the SIM slots and default SMS SIM, calls (the call state, its
// listeners, the PHONE_STATE and NEW_OUTGOING_CALL broadcasts, the call log), the SMS outbox and its result codes,
// contacts and gallery pictures, Firebase's token, topics and push messages, Play services.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Telephony;

namespace Android
{
    public static partial class Device
    {
        static readonly bool phoneResetHooked = HookPhoneReset();

        static bool HookPhoneReset()
        {
            Reset += ResetPhone;
            return true;
        }

        static void ResetPhone()
        {
            lock (phoneGate)
            {
                callState = CallState.Idle;
                callListeners.Clear();
                outbox.Clear();
                SmsResultCode = Result.Ok;
                SmsDeliveryReports = true;
                fcmToken = null;
                smsRetrieverUntil = null;
                accessibilityServices.Clear();
                whatsAppScreen = null;
                whatsAppSent.Clear();
            }
            PhoneStore.Clear();
        }

        static readonly object phoneGate = new object();

        #region SIMs and permissions

        /// <summary>How many SIM slots the phone has.</summary>
        public static int SimSlotCount = 2;

        /// <summary>The subscription SmsManager.Default sends through (a setting); null for the first SIM.</summary>
        public static int? DefaultSmsSubscriptionId;

        public static Sim DefaultSim
        {
            get
            {
                lock (Sims)
                {
                    if (DefaultSmsSubscriptionId != null)
                    {
                        var chosen = Sims.FirstOrDefault(s => s.SubscriptionId == DefaultSmsSubscriptionId);
                        if (chosen != null)
                            return chosen;
                    }
                    return Sims.Count > 0 ? Sims[0] : null;
                }
            }
        }

        public static Sim SimInSlot(int slotIndex)
        {
            lock (Sims) return Sims.FirstOrDefault(s => s.SlotIndex == slotIndex);
        }

        public static Sim SimOfSubscription(int subscriptionId)
        {
            lock (Sims) return Sims.FirstOrDefault(s => s.SubscriptionId == subscriptionId);
        }

        /// <summary>Whether the app holds a permission (granted, or below SDK 23 given at install unless denied).</summary>
        public static bool Holds(string permission) => IsGranted(permission) || (SdkLevel < 23 && !DeniedPermissions.Contains(permission));

        internal static void CheckPhonePermission(string permission, string operation)
        {
            if (!Holds(permission))
                throw new Java.Lang.SecurityException(operation + ": Neither user 10123 nor current process has " + permission + ".");
        }

        #endregion

        #region Calls

        static CallState callState = CallState.Idle;
        static string callNumber = "";
        static readonly List<PhoneStateListener> callListeners = new List<PhoneStateListener>();

        /// <summary>The phone's call state now.</summary>
        public static CallState CallState
        {
            get { lock (phoneGate) return callState; }
        }

        static string NumberForApp(string number) => Holds(Android.Manifest.Permission.ReadCallLog) ? number ?? "" : "";

        internal static void ListenPhoneState(PhoneStateListener listener, PhoneStateListenerFlags events)
        {
            if (listener == null)
                return;
            CallState state;
            string number;
            lock (phoneGate)
            {
                callListeners.Remove(listener);
                if ((events & PhoneStateListenerFlags.CallState) == 0)
                    return;
                callListeners.Add(listener);
                state = callState;
                number = callNumber;
            }
            // As Android, a new listener hears the current state at once.
            Post(() => listener.OnCallStateChanged(state, NumberForApp(number)));
        }

        static void SetCallState(CallState state, string number, Sim sim)
        {
            List<PhoneStateListener> listeners;
            lock (phoneGate)
            {
                callState = state;
                callNumber = state == CallState.Idle ? "" : number;
                listeners = new List<PhoneStateListener>(callListeners);
            }
            foreach (var listener in listeners)
                Post(() => listener.OnCallStateChanged(state, NumberForApp(number)));
            if (Holds(Android.Manifest.Permission.ReadPhoneState))
            {
                string name = state == CallState.Ringing ? TelephonyManager.ExtraStateRinging
                    : state == CallState.Offhook ? TelephonyManager.ExtraStateOffhook : TelephonyManager.ExtraStateIdle;
                // From Android 9 the broadcast comes twice: bare, and with the number extra always there (empty for a
                // hidden caller) for apps that may read the call log. Before, the number is there when there is one.
                if (SdkLevel >= 28)
                {
                    SendBroadcast(null, PhoneStateIntent(name, null, sim), Result.Ok);
                    if (Holds(Android.Manifest.Permission.ReadCallLog))
                        SendBroadcast(null, PhoneStateIntent(name, number ?? "", sim), Result.Ok);
                }
                else
                    SendBroadcast(null, PhoneStateIntent(name, string.IsNullOrEmpty(number) ? null : number, sim), Result.Ok);
            }
            WaitIdle();
        }

        static Intent PhoneStateIntent(string state, string number, Sim sim)
        {
            var intent = new Intent(TelephonyManager.ActionPhoneStateChanged);
            intent.PutExtra(TelephonyManager.ExtraState, state);
            if (number != null)
                intent.PutExtra(TelephonyManager.ExtraIncomingNumber, number);
            if (sim != null)
            {
                intent.PutExtra("subscription", sim.SubscriptionId);
                intent.PutExtra("slot", sim.SlotIndex);
                intent.PutExtra("android.telephony.extra.SUBSCRIPTION_INDEX", sim.SubscriptionId);
            }
            return intent;
        }

        /// <summary>
        /// A call on the phone, from first ring or dial to hang-up, with its broadcasts and listener calls and then its
        /// call log row: "in" (rings, answered, talks for the seconds given), "missed" (rings and stops), "rejected"
        /// (rings, the user declines), "out" (dialled; answered when the seconds are above 0). Waits until the app is
        /// idle after each step.
        /// </summary>
        public static void Call(string kind, string number, int seconds = 30, int simSlot = 0)
        {
            var sim = SimInSlot(simSlot) ?? DefaultSim;
            DateTime start = Now;
            AddRecord("call", kind + " " + number + " (SIM " + (simSlot + 1) + ")");
            switch (kind)
            {
                case "in":
                    SetCallState(CallState.Ringing, number, sim);
                    SetCallState(CallState.Offhook, number, sim);
                    AddCallLog(number, Android.Provider.CallLog.Calls.IncomingType, start, seconds, simSlot);
                    SetCallState(CallState.Idle, number, sim);
                    break;
                case "missed":
                case "rejected":
                    SetCallState(CallState.Ringing, number, sim);
                    AddCallLog(number, kind == "missed" ? Android.Provider.CallLog.Calls.MissedType : Android.Provider.CallLog.Calls.RejectedType, start, 0, simSlot);
                    SetCallState(CallState.Idle, number, sim);
                    break;
                case "out":
                    if (Holds(Android.Manifest.Permission.ProcessOutgoingCalls))
                    {
                        var dial = new Intent("android.intent.action.NEW_OUTGOING_CALL");
                        dial.PutExtra("android.intent.extra.PHONE_NUMBER", number);
                        SendBroadcast(null, dial, Result.Ok);
                        WaitIdle();
                    }
                    SetCallState(CallState.Offhook, number, sim);
                    AddCallLog(number, Android.Provider.CallLog.Calls.OutgoingType, start, Math.Max(0, seconds), simSlot);
                    SetCallState(CallState.Idle, number, sim);
                    break;
                default:
                    throw new ArgumentException("call kind is in, missed, rejected or out: " + kind);
            }
        }

        /// <summary>Adds a row to the call log (type 1 incoming, 2 outgoing, 3 missed, 5 rejected); the caller's contact
        /// is cached on it. Returns its id.</summary>
        public static long AddCallLog(string number, int type, DateTime? date = null, int durationSeconds = 0, int simSlot = 0)
        {
            var sim = SimInSlot(simSlot) ?? DefaultSim;
            var values = new ContentValues();
            values.Put("number", number);
            values.Put("type", type);
            values.Put("date", (long)((date ?? Now).ToUniversalTime() - DateTime.UnixEpoch).TotalMilliseconds);
            values.Put("duration", durationSeconds);
            values.Put("new", type == Android.Provider.CallLog.Calls.MissedType ? 1 : 0);
            values.Put("is_read", type == Android.Provider.CallLog.Calls.MissedType ? 0 : 1);
            values.Put("countryiso", "IN");
            if (sim != null)
            {
                values.Put("subscription_id", sim.SubscriptionId.ToString());
                values.Put("subscription_component_name", "com.android.phone/com.android.services.telephony.TelephonyConnectionService");
                values.Put("phone_account_address", sim.Number);
            }
            return PhoneStore.AddCall(values);
        }

        public partial class CallLogEntry
        {
            public long Id;
            public string Number;
            public int Type;
            public DateTime Date;
            public int Duration;
            public string Name;
            public string SubscriptionId;
            public override string ToString() => Number + " type " + Type + " " + Date.ToString("dd/MM/yyyy HH:mm", Locale) + " " + Duration + "s" + (Name != null ? " (" + Name + ")" : "");
        }

        /// <summary>The call log, newest first.</summary>
        public static List<CallLogEntry> CallLog
        {
            get
            {
                var list = new List<CallLogEntry>();
                var rows = PhoneStore.Select("SELECT _id, number, type, date, duration, name, subscription_id FROM calls ORDER BY date DESC, _id DESC");
                for (bool more = rows.MoveToFirst(); more; more = rows.MoveToNext())
                    list.Add(new CallLogEntry
                    {
                        Id = rows.GetLong(0), Number = rows.GetString(1), Type = rows.GetInt(2),
                        Date = DateTime.UnixEpoch.AddMilliseconds(rows.GetLong(3)).ToLocalTime(),
                        Duration = rows.GetInt(4), Name = rows.GetString(5), SubscriptionId = rows.GetString(6),
                    });
                rows.Close();
                return list;
            }
        }

        #endregion

        #region Contacts and gallery

        /// <summary>Adds a contact with one phone number (type 2, mobile); returns the contact's id.</summary>
        public static long AddContact(string name, string number, int phoneType = 2) => PhoneStore.AddContact(name, number, phoneType);

        /// <summary>The phone numbers in the contacts: contact id, display name, number, in the order added.</summary>
        public static List<(long Id, string Name, string Number)> Contacts
        {
            get
            {
                var list = new List<(long, string, string)>();
                var rows = PhoneStore.Select("SELECT contact_id, display_name, data1 FROM view_data WHERE mimetype = ? ORDER BY _id", PhoneStore.PhoneItemType);
                for (bool more = rows.MoveToFirst(); more; more = rows.MoveToNext())
                    list.Add((rows.GetLong(0), rows.GetString(1), rows.GetString(2)));
                rows.Close();
                return list;
            }
        }

        /// <summary>Puts a picture into the gallery (copied to DCIM/Camera on the phone's storage); returns its content
        /// Uri (content://media/external/images/media/id).</summary>
        public static Android.Net.Uri AddGalleryPicture(string file)
        {
            if (!File.Exists(file))
                throw new FileNotFoundException("No such picture", file);
            string folder = Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, "DCIM", "Camera");
            Directory.CreateDirectory(folder);
            string target = Path.Combine(folder, Path.GetFileName(file));
            if (!string.Equals(Path.GetFullPath(file), Path.GetFullPath(target), StringComparison.Ordinal))
                File.Copy(file, target, true);
            long seconds = CurrentTimeMillis / 1000;
            var values = new ContentValues();
            values.Put("_data", target);
            values.Put("_display_name", Path.GetFileName(target));
            values.Put("title", Path.GetFileNameWithoutExtension(target));
            values.Put("_size", new FileInfo(target).Length);
            values.Put("mime_type", MimeTypeOf(target));
            values.Put("date_added", seconds);
            values.Put("date_modified", seconds);
            values.Put("datetaken", CurrentTimeMillis);
            values.Put("bucket_display_name", "Camera");
            using (var codec = SkiaSharp.SKCodec.Create(target))
                if (codec != null)
                {
                    values.Put("width", codec.Info.Width);
                    values.Put("height", codec.Info.Height);
                }
            long id = PhoneStore.AddPicture(values);
            AddOutsideAppOnce(ref galleryAppRegistered, PickInGallery);
            return Android.Net.Uri.Parse("content://media/external/images/media/" + id);
        }

        static bool galleryAppRegistered;

        /// <summary>Installs an outside app (the gallery, WhatsApp) the first time the phone needs it.</summary>
        static void AddOutsideAppOnce(ref bool added, Func<Intent, OutsideAnswer> app)
        {
            lock (phoneGate)
            {
                if (added)
                    return;
                added = true;
            }
            OutsideApps.Add(app);
        }

        /// <summary>The gallery app answers ACTION_PICK (or GET_CONTENT) of an image with the content Uri of the picture
        /// the user picks (see PickFromGallery); with none picked it stays on screen until Back.</summary>
        static OutsideAnswer PickInGallery(Intent intent)
        {
            bool images = (intent.Data != null && intent.Data.ToString().StartsWith(Android.Provider.MediaStore.Images.Media.ExternalContentUri.ToString()))
                || (intent.Type != null && intent.Type.StartsWith("image/"));
            if (!images || (intent.Action != Intent.ActionPick && intent.Action != Intent.ActionGetContent))
                return null;
            var picked = PickFromGallery(false);
            if (picked.Count == 0)
                return null;
            return new OutsideAnswer { ResultCode = Result.Ok, Data = new Intent().SetData(picked[0].Uri) };
        }

        static string MimeTypeOf(string file)
        {
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".png": return "image/png";
                case ".gif": return "image/gif";
                case ".webp": return "image/webp";
                case ".bmp": return "image/bmp";
                default: return "image/jpeg";
            }
        }

        #endregion

        #region SMS

        public partial class OutboxMessage
        {
            public int SubscriptionId;
            public int SlotIndex;
            public string Carrier;
            public string Number;
            public List<string> Parts;
            public string Text => string.Concat(Parts);
            public DateTime Time;
            /// <summary>The result the sent intents got (Ok when it went out).</summary>
            public Result Result;
            public bool Delivered;

            public override string ToString() =>
                Time.ToString("dd/MM/yyyy HH:mm:ss", Locale) + " SIM " + (SlotIndex + 1) + " (" + Carrier + ") -> " + Number + ", " +
                Parts.Count + " part(s), " + (Result == Result.Ok ? (Delivered ? "delivered" : "sent") : "failed (" + (int)Result + ")") + ": " + Text;
        }

        static readonly List<OutboxMessage> outbox = new List<OutboxMessage>();

        /// <summary>Every SMS the app sent, oldest first.</summary>
        public static List<OutboxMessage> Outbox
        {
            get { lock (phoneGate) return new List<OutboxMessage>(outbox); }
        }

        /// <summary>The result code the SIM gives each sent intent (a setting): Ok, or e.g. (Result)1 for a generic
        /// failure, 2 radio off, 4 no service.</summary>
        public static Result SmsResultCode = Result.Ok;

        /// <summary>Whether the network reports delivery (the delivered intents are sent after an Ok).</summary>
        public static bool SmsDeliveryReports = true;

        internal static void SendSms(int subscriptionId, string number, List<string> parts, List<PendingIntent> sentIntents, List<PendingIntent> deliveryIntents)
        {
            CheckPhonePermission(Android.Manifest.Permission.SendSms, "Sending SMS message");
            var sim = SimOfSubscription(subscriptionId);
            // A subscription with no SIM behind it fails as a generic failure.
            Result code = sim == null ? Result.FirstUser : SmsResultCode;
            var message = new OutboxMessage
            {
                SubscriptionId = subscriptionId, SlotIndex = sim?.SlotIndex ?? -1, Carrier = sim?.CarrierName, Number = number,
                Parts = parts, Time = Now, Result = code, Delivered = code == Result.Ok && SmsDeliveryReports,
            };
            lock (phoneGate) outbox.Add(message);
            AddRecord("sms", message.ToString(), message);
            var from = Application.Context;
            for (int i = 0; i < parts.Count; i++)
                if (i < sentIntents.Count)
                    SendPending(sentIntents[i], from, code);
            if (message.Delivered)
                for (int i = 0; i < parts.Count; i++)
                    if (i < deliveryIntents.Count)
                        SendPending(deliveryIntents[i], from, Result.Ok);
        }

        static void SendPending(PendingIntent pending, Context from, Result code)
        {
            if (pending == null)
                return;
            try
            {
                pending.Send(from, code, null);
            }
            catch (PendingIntent.CanceledException)
            {
                // As the SMS service, a cancelled intent is skipped.
            }
        }

        #endregion

        #region Play services and Firebase

        /// <summary>Whether Google Play services are on the phone (a setting).</summary>
        public static bool PlayServicesAvailable = true;

        public const string FirebaseMessagingEvent = "com.google.firebase.MESSAGING_EVENT";

        static string fcmToken;

        /// <summary>The app's Firebase registration token, made on first use (the app's messaging service hears it in
        /// OnNewToken).</summary>
        public static string FcmToken
        {
            get
            {
                bool made = false;
                string token;
                lock (phoneGate)
                {
                    if (fcmToken == null)
                    {
                        var bytes = new byte[105];
                        new Random().NextBytes(bytes);
                        fcmToken = Guid.NewGuid().ToString("N").Substring(0, 11) + ":APA91b" +
                            Convert.ToBase64String(bytes).Replace('+', '-').Replace('/', '_').TrimEnd('=');
                        made = true;
                    }
                    token = fcmToken;
                }
                var service = made ? FirebaseServiceType() : null;
                if (service != null)
                {
                    var intent = new Intent("com.google.firebase.messaging.NEW_TOKEN");
                    intent.SetComponent(new ComponentName((Context)null, service));
                    intent.PutExtra("token", token);
                    StartService(null, intent, false);
                }
                return token;
            }
        }

        internal static void SubscribeTopic(string topic) => AddRecord("fcm", "subscribed to " + topic);

        static Type FirebaseServiceType() => Resolve(new Intent(FirebaseMessagingEvent), "service", typeof(Android.App.Service));

        /// <summary>A data message from Firebase: started at the app's MESSAGING_EVENT service, whose OnMessageReceived
        /// gets it on a worker thread. Waits until the app is idle; false when the app has no such service.</summary>
        public static bool DeliverPush(IDictionary<string, string> data, string from = "/topics/bliss_boradcast_all_apps")
        {
            if (FirebaseServiceType() == null)
                return false;
            var intent = new Intent(FirebaseMessagingEvent);
            intent.SetPackage(PackageName);
            intent.PutExtra("from", from);
            intent.PutExtra("google.message_id", "0:" + CurrentTimeMillis + "%" + Guid.NewGuid().ToString("N").Substring(0, 16));
            intent.PutExtra("google.sent_time", CurrentTimeMillis);
            foreach (var pair in data)
                intent.PutExtra(pair.Key, pair.Value);
            AddRecord("push", string.Join(", ", data.Select(p => p.Key + "=" + p.Value)));
            StartService(null, intent, false);
            WaitIdle();
            return true;
        }

        static DateTime? smsRetrieverUntil;

        /// <summary>The app starts the SMS Retriever: Play services wait five minutes for one message.</summary>
        internal static void StartSmsRetriever()
        {
            lock (phoneGate) smsRetrieverUntil = Now.AddMinutes(5);
        }

        /// <summary>An SMS reaches the phone. While the app's retriever waits, it hands the text to the app once, in
        /// the SMS_RETRIEVED broadcast with status SUCCESS. Waits until idle.</summary>
        public static void ReceiveSms(string from, string text)
        {
            AddRecord("sms", from + ": " + text);
            lock (phoneGate)
            {
                if (!(smsRetrieverUntil >= Now))
                    return;
                smsRetrieverUntil = null;
            }
            var intent = new Intent(Android.Gms.Auth.Api.Phone.SmsRetriever.SmsRetrievedAction);
            intent.SetPackage(PackageName);
            intent.PutExtra(Android.Gms.Auth.Api.Phone.SmsRetriever.ExtraStatus, new Android.Gms.Common.Apis.Statuses(Android.Gms.Common.Apis.CommonStatusCodes.Success));
            intent.PutExtra(Android.Gms.Auth.Api.Phone.SmsRetriever.ExtraSmsMessage, text);
            Broadcast(intent);
        }

        #endregion
        #region Accessibility services and the WhatsApp screen

        static readonly List<Android.AccessibilityServices.AccessibilityService> accessibilityServices = new List<Android.AccessibilityServices.AccessibilityService>();

        /// <summary>The accessibility services the user turned on (running).</summary>
        public static List<Android.AccessibilityServices.AccessibilityService> AccessibilityServices
        {
            get { lock (phoneGate) return new List<Android.AccessibilityServices.AccessibilityService>(accessibilityServices); }
        }

        /// <summary>The user turns the app's accessibility service on in the settings: it is listed in
        /// Settings.Secure (accessibility_enabled, enabled_accessibility_services as package/class), made, and connected.</summary>
        public static void EnableAccessibilityService(Type serviceType)
        {
            string name = ListAccessibilityService(serviceType, true);
            AddOutsideAppOnce(ref whatsAppRegistered, OpenWhatsApp);
            Run(() =>
            {
                EnsureProcess();
                lock (phoneGate)
                    if (accessibilityServices.Any(s => s.GetType() == serviceType))
                        return;
                var service = (Android.AccessibilityServices.AccessibilityService)Activator.CreateInstance(serviceType, true);
                service.ServiceInfo = AccessibilityConfigOf(serviceType);
                lock (phoneGate) accessibilityServices.Add(service);
                service.OnCreate();
                service.Connect();
            });
            AddRecord("accessibility", "on: " + name);
            WaitIdle();
        }

        /// <summary>The same, by the service's class name (Java or .NET).</summary>
        public static void EnableAccessibilityService(string className)
        {
            LoadComponents();
            var type = Java.Lang.Class.FindType(className, PackageName)
                ?? Components.FirstOrDefault(c => c.Type != null && (c.Type.Name == className || c.Type.FullName == className))?.Type;
            if (type == null || !typeof(Android.AccessibilityServices.AccessibilityService).IsAssignableFrom(type))
                throw new ArgumentException("No accessibility service " + className);
            EnableAccessibilityService(type);
        }

        public static void DisableAccessibilityService(Type serviceType)
        {
            string name = ListAccessibilityService(serviceType, false);
            Run(() =>
            {
                Android.AccessibilityServices.AccessibilityService service;
                lock (phoneGate)
                {
                    service = accessibilityServices.FirstOrDefault(s => s.GetType() == serviceType);
                    if (service == null)
                        return;
                    accessibilityServices.Remove(service);
                }
                service.OnDestroy();
            });
            AddRecord("accessibility", "off: " + name);
        }

        /// <summary>Adds the service to (or takes it from) Settings.Secure's enabled_accessibility_services, as
        /// package/class, and sets accessibility_enabled by whether any is left; returns that name.</summary>
        static string ListAccessibilityService(Type serviceType, bool on)
        {
            string name = PackageName + "/" + Java.Lang.Class.JavaName(serviceType);
            lock (SecureSettings)
            {
                SecureSettings.TryGetValue(Android.Provider.Settings.Secure.EnabledAccessibilityServices, out string enabled);
                var names = (enabled ?? "").Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                if (!on)
                    names.RemoveAll(n => n == name);
                else if (!names.Contains(name))
                    names.Add(name);
                SecureSettings[Android.Provider.Settings.Secure.EnabledAccessibilityServices] = string.Join(":", names);
                SecureSettings[Android.Provider.Settings.Secure.AccessibilityEnabled] = names.Count > 0 ? "1" : "0";
            }
            return name;
        }

        /// <summary>The service's configuration: the xml its manifest meta-data android.accessibilityservice names.</summary>
        static Android.AccessibilityServices.AccessibilityServiceInfo AccessibilityConfigOf(Type serviceType)
        {
            var info = new Android.AccessibilityServices.AccessibilityServiceInfo();
            if (!File.Exists(ManifestPath))
                return info;
            System.Xml.Linq.XNamespace android = AndroidNs;
            string javaName = Java.Lang.Class.JavaName(serviceType);
            var service = System.Xml.Linq.XDocument.Load(ManifestPath).Descendants("service").FirstOrDefault(e =>
            {
                string n = (string)e.Attribute(android + "name") ?? "";
                return n == javaName || (n.StartsWith(".") && PackageName + n == javaName);
            });
            var meta = service?.Elements("meta-data").FirstOrDefault(m => (string)m.Attribute(android + "name") == "android.accessibilityservice");
            string resource = (string)meta?.Attribute(android + "resource");
            if (resource == null || !resource.StartsWith("@xml/"))
                return info;
            string xml = Path.Combine(AppFolder, "Resources", "xml", resource.Substring(5) + ".xml");
            if (!File.Exists(xml))
                return info;
            var root = System.Xml.Linq.XDocument.Load(xml).Root;
            string types = (string)root.Attribute(android + "accessibilityEventTypes");
            if (types != null)
            {
                var mask = (Android.Views.Accessibility.EventTypes)0;
                foreach (var type in types.Split('|'))
                    switch (type.Trim())
                    {
                        case "typeAllMask": mask |= Android.Views.Accessibility.EventTypes.AllMask; break;
                        case "typeViewClicked": mask |= Android.Views.Accessibility.EventTypes.ViewClicked; break;
                        case "typeViewFocused": mask |= Android.Views.Accessibility.EventTypes.ViewFocused; break;
                        case "typeViewTextChanged": mask |= Android.Views.Accessibility.EventTypes.ViewTextChanged; break;
                        case "typeWindowStateChanged": mask |= Android.Views.Accessibility.EventTypes.WindowStateChanged; break;
                        case "typeWindowContentChanged": mask |= Android.Views.Accessibility.EventTypes.WindowContentChanged; break;
                        case "typeNotificationStateChanged": mask |= Android.Views.Accessibility.EventTypes.NotificationStateChanged; break;
                    }
                info.EventTypes = mask;
            }
            string packages = (string)root.Attribute(android + "packageNames");
            if (!string.IsNullOrWhiteSpace(packages))
                info.PackageNames = packages.Split(',').Select(p => p.Trim()).Where(p => p.Length > 0).ToList();
            if (long.TryParse((string)root.Attribute(android + "notificationTimeout"), out long timeout))
                info.NotificationTimeout = timeout;
            return info;
        }

        static void DispatchAccessibilityEvent(Android.Views.Accessibility.EventTypes type, string package, string className, Android.Views.Accessibility.AccessibilityNodeInfo source)
        {
            foreach (var service in AccessibilityServices)
            {
                var info = service.ServiceInfo;
                if (info != null && (info.EventTypes & type) == 0)
                    continue;
                if (info?.PackageNames != null && info.PackageNames.Count > 0 && !info.PackageNames.Contains(package))
                    continue;
                try
                {
                    service.OnAccessibilityEvent(new Android.Views.Accessibility.AccessibilityEvent(type, package, className, source));
                }
                catch (Exception e)
                {
                    ReportUncaught(e);
                }
            }
        }

        public partial class WhatsAppScreen
        {
            public string Package;
            public string ClassName;
            /// <summary>The chat's phone number (from the jid or the link), null when WhatsApp asks whom to send to.</summary>
            public string Phone;
            public Intent Intent;
            public bool IsImage;
            internal Android.Views.Accessibility.AccessibilityNodeInfo Root, Entry, Send;
            /// <summary>The text in the message (or caption) field.</summary>
            public string Text => Entry?.Text;
        }

        public partial class WhatsAppMessage
        {
            public string Package;
            public string Phone;
            public string Text;
            public bool IsImage;
            public DateTime Time;
            public override string ToString() => Package + " -> " + Phone + (IsImage ? " [image]" : "") + ": " + Text;
        }

        static WhatsAppScreen whatsAppScreen;
        static bool whatsAppRegistered;
        static readonly List<WhatsAppMessage> whatsAppSent = new List<WhatsAppMessage>();

        /// <summary>WhatsApp's screen while it is in front (opened by an intent of the app), else null.</summary>
        public static WhatsAppScreen WhatsAppInFront
        {
            get
            {
                var screen = whatsAppScreen;
                return screen != null && OutsideApp == screen.Intent ? screen : null;
            }
        }

        /// <summary>What was sent in WhatsApp (its send button pressed).</summary>
        public static List<WhatsAppMessage> WhatsAppSent
        {
            get { lock (phoneGate) return new List<WhatsAppMessage>(whatsAppSent); }
        }

        internal static Android.Views.Accessibility.AccessibilityNodeInfo ActiveWindowRoot => WhatsAppInFront?.Root;

        internal static bool PerformGlobalAction(Android.AccessibilityServices.GlobalAction action)
        {
            if (action != Android.AccessibilityServices.GlobalAction.Back)
                return false;
            Back();
            return true;
        }

        static string WhatsAppPackageOf(Intent intent)
        {
            if (intent.Package == "com.whatsapp" || intent.Package == "com.whatsapp.w4b")
                return intent.Package;
            var data = intent.Data;
            if (intent.Action == Intent.ActionView && data != null && intent.Package == null &&
                (data.Host == "api.whatsapp.com" || data.Host == "wa.me" || data.Scheme == "whatsapp"))
            {
                lock (InstalledPackages)
                    if (InstalledPackages.ContainsKey("com.whatsapp"))
                        return "com.whatsapp";
            }
            return null;
        }

        /// <summary>WhatsApp answers an intent of the app: a chat (or, for a picture, its caption screen) with the text in
        /// the field and a send button, shown in front; the accessibility services hear the window appear.</summary>
        static OutsideAnswer OpenWhatsApp(Intent intent)
        {
            string package = WhatsAppPackageOf(intent);
            if (package == null)
                return null;
            var screen = new WhatsAppScreen { Package = package, Intent = intent };
            string text;
            if (intent.Action == Intent.ActionView)
            {
                var data = intent.Data;
                screen.Phone = data.GetQueryParameter("phone") ?? (data.Host == "wa.me" ? data.LastPathSegment : null);
                text = data.GetQueryParameter("text") ?? "";
            }
            else
            {
                string jid = intent.GetStringExtra("jid");
                screen.Phone = jid?.Split('@')[0];
                text = intent.GetStringExtra(Intent.ExtraText) ?? "";
                screen.IsImage = intent.Type != null && intent.Type.StartsWith("image/");
            }
            if (screen.Phone != null)
                screen.Phone = PhoneStore.NormalizeNumber(screen.Phone);
            var root = new Android.Views.Accessibility.AccessibilityNodeInfo(package, "android.widget.FrameLayout", null, null);
            if (screen.Phone == null)
                screen.ClassName = "com.whatsapp.contact.picker.ContactPicker";
            else
            {
                screen.ClassName = screen.IsImage ? "com.whatsapp.mediacomposer.MediaComposerActivity" : "com.whatsapp.Conversation";
                screen.Entry = new Android.Views.Accessibility.AccessibilityNodeInfo(package, "android.widget.EditText",
                    package + (screen.IsImage ? ":id/caption" : ":id/entry"), text) { Clickable = true };
                screen.Send = new Android.Views.Accessibility.AccessibilityNodeInfo(package, "android.widget.ImageButton", package + ":id/send", null) { Clickable = true };
                screen.Send.Clicked = () => PressWhatsAppSend(screen);
                root.Add(screen.Entry).Add(screen.Send);
            }
            screen.Root = root;
            lock (phoneGate) whatsAppScreen = screen;
            // After the device puts WhatsApp in front (queued by the caller after this answer).
            Post(() => Post(() =>
            {
                if (WhatsAppInFront == screen)
                    DispatchAccessibilityEvent(Android.Views.Accessibility.EventTypes.WindowStateChanged, package, screen.ClassName, screen.Root);
            }));
            return null;
        }

        static void PressWhatsAppSend(WhatsAppScreen screen)
        {
            if (string.IsNullOrEmpty(screen.Entry.Text) && !screen.IsImage)
                return;
            var message = new WhatsAppMessage { Package = screen.Package, Phone = screen.Phone, Text = screen.Entry.Text, IsImage = screen.IsImage, Time = Now };
            lock (phoneGate) whatsAppSent.Add(message);
            AddRecord("whatsapp", message.ToString(), message);
            screen.Entry.Text = "";
            Post(() =>
            {
                if (WhatsAppInFront == screen)
                    DispatchAccessibilityEvent(Android.Views.Accessibility.EventTypes.WindowContentChanged, screen.Package, screen.ClassName, screen.Root);
            });
        }

        /// <summary>The user presses WhatsApp's send button on the screen in front; false when none is.</summary>
        public static bool PressWhatsAppSend()
        {
            var screen = WhatsAppInFront;
            if (screen?.Send == null)
                return false;
            Run(() => PressWhatsAppSend(screen));
            WaitIdle();
            return true;
        }

        #endregion
    }
}
