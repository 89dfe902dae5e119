// Stand-in for Glide's Com.Bumptech.Glide.Glide, RequestManager and RequestBuilder: loads a resource id, file, content Uri
// or URL (over HTTP) on a worker thread into a Bitmap (or Drawable, or downloaded File), then on the main thread calls the
// request listener and sets the picture on the ImageView. No memory or disk cache: every load fetches afresh.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Widget;
using Com.Bumptech.Glide.Load;
using Com.Bumptech.Glide.Load.Engine;
using Com.Bumptech.Glide.Load.Resource.Gif;
using Com.Bumptech.Glide.Request;
using Com.Bumptech.Glide.Request.Target;
using SkiaSharp;
using AndroidBitmap = Android.Graphics.Bitmap;

namespace Com.Bumptech.Glide
{
    public partial class Glide : Java.Lang.Object
    {
        Glide() { }

        /// <summary>The loads of a context; those of an activity end unseen once it is destroyed.</summary>
        public static RequestManager With(Context context)
        {
            if (context == null)
                throw new Java.Lang.NullPointerException("You cannot start a load on a not yet attached View or a Fragment where getActivity() returns null (which usually occurs when getActivity() is called before the Fragment is attached or after the Fragment is destroyed).");
            if (context is Activity activity && activity.IsDestroyed)
                throw new Java.Lang.IllegalArgumentException("You cannot start a load for a destroyed activity");
            // A new manager is made on every call, and its loads are never paused; Glide hands
            // back the one manager it keeps for that activity or for the application, and pauses
            // that manager's loads while the activity is stopped.
            return new RequestManager(context);
        }
    }

    public partial class RequestManager : Java.Lang.Object
    {
        internal RequestManager(Context context) { Context = context; }

        internal Context Context { get; }

        public RequestBuilder AsDrawable() => new RequestBuilder(this, RequestBuilder.ResourceKind.Drawable);

        public RequestBuilder AsBitmap() => new RequestBuilder(this, RequestBuilder.ResourceKind.Bitmap);

        /// <summary>Loads only the data, into a file of the cache folder (the result is a Java.IO.File).</summary>
        public RequestBuilder DownloadOnly() => new RequestBuilder(this, RequestBuilder.ResourceKind.File);

        public RequestBuilder Load(string @string) => AsDrawable().Load(@string);

        public RequestBuilder Load(Android.Net.Uri uri) => AsDrawable().Load(uri);

        public RequestBuilder Load(Java.IO.File file) => AsDrawable().Load(file);

        /// <summary>Any model: a resource id (Integer), a text, a Uri or a file.</summary>
        public RequestBuilder Load(Java.Lang.Object model) => AsDrawable().Load(model);
    }

    public partial class RequestBuilder : Java.Lang.Object
    {
        internal enum ResourceKind { Drawable, Bitmap, File }

        /// <summary>Target size meaning "the picture's own size".</summary>
        public const int SizeOriginal = int.MinValue;

        readonly RequestManager manager;
        readonly ResourceKind kind;
        object model;
        RequestOptions options = new RequestOptions();
        IRequestListener listener;

        internal RequestBuilder(RequestManager manager, ResourceKind kind)
        {
            this.manager = manager;
            this.kind = kind;
        }

        public RequestBuilder Load(string @string) { model = @string; return this; }

        public RequestBuilder Load(Android.Net.Uri uri) { model = uri; return this; }

        public RequestBuilder Load(Java.IO.File file) { model = file; return this; }

        public RequestBuilder Load(Java.Lang.Object model)
        {
            this.model = model is Java.Lang.String || model is Java.Lang.Integer ? Java.Lang.Object.Unwrap(model) : model;
            return this;
        }

        public RequestBuilder Apply(BaseRequestOptions requestOptions)
        {
            options.Apply(requestOptions);
            return this;
        }

        /// <summary>The one listener told how the load ends (replaces any set before).</summary>
        public RequestBuilder Listener(IRequestListener requestListener)
        {
            listener = requestListener;
            return this;
        }

        static readonly ConditionalWeakTable<ImageView, ViewRequest> Current = new ConditionalWeakTable<ImageView, ViewRequest>();

        /// <summary>Starts the load into the view (on the main thread); a newer load into the same view cancels this one.</summary>
        public ViewTarget Into(ImageView view)
        {
            if (!Device.IsMainThread)
                throw new Java.Lang.IllegalArgumentException("You must call this method on the main thread");
            if (view == null)
                throw new Java.Lang.NullPointerException("Argument must not be null");
            var target = new ImageViewTarget(view);
            var request = new ViewRequest(Snapshot(), target);
            lock (Current)
            {
                if (Current.TryGetValue(view, out var old))
                    old.Cancelled = true;
                Current.AddOrUpdate(view, request);
            }
            request.Begin();
            return target;
        }

        public IFutureTarget Submit() => Submit(SizeOriginal, SizeOriginal);

        /// <summary>Starts the load at once; the result's Get waits for it (off the main thread).</summary>
        public IFutureTarget Submit(int width, int height)
        {
            var future = new FutureRequest(Snapshot(), width, height);
            future.Begin();
            return future;
        }

        LoadJob Snapshot() => new LoadJob
        {
            Context = manager.Context,
            Kind = kind,
            Model = model,
            Options = options.Copy(),
            Listener = listener,
        };

        /// <summary>One load: what to fetch, how to shape it, who is told.</summary>
        internal sealed class LoadJob
        {
            public Context Context;
            public ResourceKind Kind;
            public object Model;
            public RequestOptions Options;
            public IRequestListener Listener;

            public Java.Lang.Object ModelObject => Java.Lang.Object.Wrap(Model);

            public Drawable Placeholder => Options.PlaceholderId == 0 ? null : Drawable.FromResource(Context, Options.PlaceholderId);

            /// <summary>Fetches and decodes (on a worker thread).</summary>
            public (Java.Lang.Object resource, DataSource source) Run(int width, int height)
            {
                try
                {
                    var fetched = Fetcher.Fetch(Context, Model);
                    return (Decoder.Decode(fetched, this, width, height), fetched.Source);
                }
                catch (GlideException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    throw new GlideException("Failed to load resource", Java.Lang.Throwable.FromException(e));
                }
            }
        }

        sealed class ViewRequest
        {
            readonly LoadJob load;
            readonly ImageViewTarget target;
            public volatile bool Cancelled;

            public ViewRequest(LoadJob load, ImageViewTarget target)
            {
                this.load = load;
                this.target = target;
            }

            public void Begin()
            {
                if (load.Model == null)
                {
                    Fail(new GlideException("Received null model"));
                    return;
                }
                target.OnLoadStarted(load.Placeholder);
                Device.BeginWork();
                Task.Run(() =>
                {
                    try
                    {
                        // This always loads at the picture's own size. Glide instead waits for the
                        // ImageView's measured size and downsamples to it. When the request sets
                        // no transformation of its own, Glide also picks one from the view's scale
                        // type.
                        var (resource, source) = load.Run(SizeOriginal, SizeOriginal);
                        Device.Post(() => Succeed(resource, source));
                    }
                    catch (GlideException e)
                    {
                        Device.Post(() => Fail(e));
                    }
                    finally
                    {
                        Device.EndWork();
                    }
                });
            }

            bool Gone => Cancelled || (load.Context is Activity activity && activity.IsDestroyed);

            void Succeed(Java.Lang.Object resource, DataSource source)
            {
                if (Gone)
                    return;
                if (load.Listener == null || !load.Listener.OnResourceReady(resource, load.ModelObject, target, source, true))
                    target.OnResourceReady(resource);
            }

            void Fail(GlideException e)
            {
                if (Gone)
                    return;
                Device.Logger?.Invoke("glide: load failed for " + load.Model + ": " + e.Message);
                // Only the placeholder is shown when a load fails. Glide shows the request's error
                // drawable when one is set, and falls back to the placeholder only when there is
                // none.
                if (load.Listener == null || !load.Listener.OnLoadFailed(e, load.ModelObject, target, true))
                    target.OnLoadFailed(load.Placeholder);
            }
        }

        sealed class FutureRequest : Java.Lang.Object, IFutureTarget
        {
            readonly LoadJob load;
            readonly int width, height;
            readonly ManualResetEventSlim done = new ManualResetEventSlim();
            Java.Lang.Object result;
            GlideException failure;
            bool cancelled;

            public FutureRequest(LoadJob load, int width, int height)
            {
                this.load = load;
                this.width = width;
                this.height = height;
            }

            public void Begin()
            {
                if (load.Model == null)
                {
                    Finish(null, new GlideException("Received null model"), null);
                    return;
                }
                Device.BeginWork();
                Task.Run(() =>
                {
                    try
                    {
                        var (resource, source) = load.Run(width, height);
                        Finish(resource, null, source);
                    }
                    catch (GlideException e)
                    {
                        Finish(null, e, null);
                    }
                    finally
                    {
                        Device.EndWork();
                    }
                });
            }

            void Finish(Java.Lang.Object resource, GlideException e, DataSource source)
            {
                try
                {
                    if (e == null)
                    {
                        if (load.Listener == null || !load.Listener.OnResourceReady(resource, load.ModelObject, this, source, true))
                            OnResourceReady(resource);
                    }
                    else if (load.Listener == null || !load.Listener.OnLoadFailed(e, load.ModelObject, this, true))
                        failure = e;
                }
                finally
                {
                    done.Set();
                }
            }

            public void OnLoadStarted(Drawable placeholder) { }

            public void OnLoadFailed(Drawable errorDrawable) { }

            public void OnResourceReady(Java.Lang.Object resource) => result = resource;

            public bool IsDone => done.IsSet;

            public bool IsCancelled => cancelled;

            /// <summary>
            /// mayInterruptIfRunning is ignored here, so the load always runs on and its listener
            /// is still told when it ends. Glide clears the request when that flag is true.
            /// </summary>
            public bool Cancel(bool mayInterruptIfRunning)
            {
                if (done.IsSet)
                    return false;
                cancelled = true;
                done.Set();
                return true;
            }

            public Java.Lang.Object Get()
            {
                if (Device.IsMainThread)
                    throw new Java.Lang.IllegalArgumentException("You must call this method on a background thread");
                done.Wait();
                if (cancelled)
                    throw new Java.Util.Concurrent.CancellationException();
                if (failure != null)
                    throw new Java.Util.Concurrent.ExecutionException(failure);
                if (result == null)
                    throw new Java.Util.Concurrent.ExecutionException(new GlideException("Load failed"));
                return result;
            }
        }

        /// <summary>The data of a model: bytes of a picture, or (an XML drawable resource) a ready drawable.</summary>
        sealed class Fetched
        {
            public byte[] Data;
            public Drawable Drawable;
            public DataSource Source = DataSource.Local;
            public string Key;
            /// <summary>The drawable resource the data came from (0 when none).</summary>
            public int ResourceId;
        }

        static class Fetcher
        {
            /// <summary>
            /// Each fetch may wait up to 30 seconds, while Glide's own HTTP loader gives up after
            /// 2.5 seconds by default.
            /// </summary>
            static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

            public static Fetched Fetch(Context context, object model)
            {
                switch (model)
                {
                    case int id: return Resource(context, id);
                    case string text: return Text(context, text);
                    case Android.Net.Uri uri: return Uri(context, uri);
                    case Java.IO.File file: return File(file.AbsolutePath);
                }
                throw new GlideException("Failed to find any ModelLoaders registered for model class: " + model.GetType());
            }

            static Fetched Resource(Context context, int id)
            {
                if (Android.Content.Res.Resources.Describe(id) == null)
                    throw new GlideException("Failed to load resource", new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + id.ToString("x")));
                string file = Android.Graphics.BitmapFactory.PictureFileOf(id);
                if (file != null)
                    return new Fetched { Data = System.IO.File.ReadAllBytes(file), Key = "resource:" + id, ResourceId = id };
                return new Fetched { Drawable = Drawable.FromResource(context, id), Key = "resource:" + id };
            }

            static Fetched Text(Context context, string text)
            {
                if (string.IsNullOrEmpty(text))
                    throw new GlideException("Failed to load resource", new Java.Lang.IllegalArgumentException("empty model"));
                if (text.StartsWith("/"))
                    return File(text);
                var uri = Android.Net.Uri.Parse(text);
                return uri.Scheme == null ? File(text) : Uri(context, uri);
            }

            static Fetched Uri(Context context, Android.Net.Uri uri)
            {
                switch (uri.Scheme?.ToLowerInvariant())
                {
                    case "http":
                    case "https":
                        return Remote(uri.ToString());
                    case "file":
                        return File(uri.Path);
                    case "android.resource":
                        var segments = uri.PathSegments;
                        int id = segments.Count == 1 && int.TryParse(segments[0], out int number) ? number
                            : segments.Count == 2 ? context.Resources.GetIdentifier(segments[1], segments[0], uri.Authority) : 0;
                        return Resource(context, id);
                    case "content":
                        return Content(context, uri);
                }
                throw new GlideException("Failed to load resource", new Java.Lang.IllegalArgumentException("Unknown Uri: " + uri));
            }

            /// <summary>A content Uri (the gallery, the contacts' photos, the app's file provider) through the resolver.</summary>
            static Fetched Content(Context context, Android.Net.Uri uri)
            {
                try
                {
                    using (var input = context.ContentResolver.OpenInputStream(uri))
                    using (var memory = new MemoryStream())
                    {
                        input.CopyTo(memory);
                        return new Fetched { Data = memory.ToArray(), Key = uri.ToString() };
                    }
                }
                catch (Java.Lang.Throwable e)
                {
                    throw new GlideException("Failed to load resource", e);
                }
            }

            static Fetched File(string path)
            {
                if (!System.IO.File.Exists(path))
                    throw new GlideException("Failed to load resource", new Java.IO.FileNotFoundException(path + " (No such file or directory)"));
                return new Fetched { Data = System.IO.File.ReadAllBytes(path), Key = "file:" + path };
            }

            static Fetched Remote(string url)
            {
                if (!Device.Online)
                    throw new GlideException("Failed to load resource", new Java.Lang.Exception("Unable to resolve host: No address associated with hostname"));
                HttpResponseMessage response;
                try
                {
                    response = Http.GetAsync(url).GetAwaiter().GetResult();
                }
                catch (Exception e)
                {
                    throw new GlideException("Fetching data failed", Java.Lang.Throwable.FromException(e));
                }
                using (response)
                {
                    if (!response.IsSuccessStatusCode)
                        throw new GlideException("Fetching data failed", new Java.Lang.Exception("Http request failed, status code: " + (int)response.StatusCode));
                    return new Fetched { Data = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult(), Source = DataSource.Remote, Key = url };
                }
            }
        }

        static class Decoder
        {
            public static Java.Lang.Object Decode(Fetched fetched, LoadJob load, int width, int height)
            {
                if (load.Kind == ResourceKind.File)
                    return Download(fetched, load.Context);
                if (fetched.Drawable != null)
                {
                    if (load.Kind == ResourceKind.Drawable)
                        return fetched.Drawable;
                    throw new GlideException("Failed to load resource", new Java.Lang.IllegalArgumentException("Not a picture: " + fetched.Key));
                }
                int frames;
                bool gif;
                AndroidBitmap bitmap;
                using (var data = SKData.CreateCopy(fetched.Data))
                using (var codec = SKCodec.Create(data))
                {
                    bitmap = Android.Graphics.BitmapFactory.Decode(codec, null)
                        ?? throw new GlideException("Failed to load resource", new Java.Lang.Exception("Failed to decode " + fetched.Key));
                    frames = codec.FrameCount;
                    gif = codec.EncodedFormat == SKEncodedImageFormat.Gif;
                }
                // Turned upright by its EXIF orientation, as Glide's decoder does.
                bitmap = bitmap.Rotated(Android.Media.ExifInterface.Degrees(Android.Media.ExifInterface.OrientationOf(fetched.Data)));
                var transformation = load.Options.Transformation;
                if (transformation != null)
                    bitmap = transformation.Transform(bitmap, width == SizeOriginal ? bitmap.Width : width, height == SizeOriginal ? bitmap.Height : height);
                if (load.Kind == ResourceKind.Bitmap)
                    return bitmap;
                if (gif && frames > 1)
                    return new GifDrawable(bitmap, frames) { ResourceId = fetched.ResourceId };
                return new BitmapDrawable(load.Context.Resources, bitmap) { ResourceId = fetched.ResourceId };
            }

            /// <summary>Writes the data to the cache folder's image_manager_disk_cache, named by its source.</summary>
            static Java.IO.File Download(Fetched fetched, Context context)
            {
                if (fetched.Data == null)
                    throw new GlideException("Failed to load resource", new Java.Lang.IllegalArgumentException("No data: " + fetched.Key));
                string folder = Path.Combine(context.FilesDir.Parent, "cache", "image_manager_disk_cache");
                Directory.CreateDirectory(folder);
                string name;
                using (var sha = System.Security.Cryptography.SHA256.Create())
                    name = string.Concat(sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(fetched.Key)).Select(b => b.ToString("x2"))) + ".0";
                string file = Path.Combine(folder, name);
                System.IO.File.WriteAllBytes(file, fetched.Data);
                return new Java.IO.File(file);
            }
        }
    }
}
