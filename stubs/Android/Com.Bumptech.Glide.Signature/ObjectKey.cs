// Stand-in for Glide's Com.Bumptech.Glide.Signature.ObjectKey: a signature made of any object (equal when the objects are).
namespace Com.Bumptech.Glide.Signature
{
    public sealed partial class ObjectKey : Java.Lang.Object, Com.Bumptech.Glide.Load.IKey
    {
        readonly Java.Lang.Object obj;

        public ObjectKey(Java.Lang.Object @object)
        {
            obj = @object ?? throw new Java.Lang.NullPointerException("Argument must not be null");
        }

        public override bool Equals(object other) => other is ObjectKey key && key.obj.Equals(obj);

        public override int GetHashCode() => obj.GetHashCode();

        public override string ToString() => "ObjectKey{object=" + obj + "}";
    }
}
