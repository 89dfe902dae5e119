// Stand-in for Glide's Com.Bumptech.Glide.Load.IKey: what identifies a load besides its model (a signature).
namespace Com.Bumptech.Glide.Load
{
    public partial interface IKey
    {
    }
}
