// Stand-in for Mono.Android's Java.Util.Random: pseudo-random numbers.
namespace Java.Util
{
    public partial class Random : Java.Lang.Object
    {
        readonly System.Random random = new System.Random();

        /// <summary>A number from 0 up to, not including, bound (bound must be positive).</summary>
        public int NextInt(int bound)
        {
            if (bound <= 0)
                throw new Java.Lang.IllegalArgumentException("bound must be positive");
            lock (random) return random.Next(bound);
        }
    }
}
