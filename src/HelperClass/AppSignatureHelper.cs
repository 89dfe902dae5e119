/*
 * Builds a short hash of the app's package name and its signing certificate. GetAppSignatures
 * reads the signatures through this context's PackageManager and passes the package name and one
 * signature to GetHash. GetHash joins the two with a space, takes SHA-256 of the UTF-8 bytes,
 * keeps the first 9 bytes, Base64-encodes them and returns 11 characters. The result is "" when
 * the package is not found or there is no signature, and null when SHA-256 is unavailable.
 */
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Java.Security;
using System;
using System.Text;

namespace Smart_SMS.HelperClass
{
    public class AppSignatureHelper: ContextWrapper
    {
        private static readonly string HashType = "SHA-256";
        /// <summary>
        /// 9 bytes encode to exactly 12 Base64 characters with no padding; NumBase64Char then keeps
        /// the first 11 of those.
        /// </summary>
        public static int NumHashedBytes = 9;
        public static int NumBase64Char = 11;
        public AppSignatureHelper(Context context) : base(context) { }

        public string GetAppSignatures()
        {
            try
            {
                string packageName = this.PackageName;
                PackageManager packageManager = this.PackageManager;
                var arrayOfSignature = packageManager.GetPackageInfo(packageName, PackageInfoFlags.Signatures).Signatures;
                string[] arrayOfString = new string[arrayOfSignature.Count];
                // The return inside the loop ends the method on the first signature, so only that
                // one is hashed; an empty array falls through to "".
                foreach (var _signature in arrayOfSignature)
                    return GetHash(packageName, _signature.ToCharsString());
            }
            catch (PackageManager.NameNotFoundException) { }
            return "";
        }

        private static string GetHash(string IPackageName, string ISignature)
        {
            // Example input: package name, one space, then the signature in character form.
            string text = IPackageName + " " + ISignature;
            try
            {
                MessageDigest messageDigest = MessageDigest.GetInstance(HashType);
                messageDigest.Update(Encoding.UTF8.GetBytes(text));
                byte[] digest = messageDigest.Digest();
                byte[] arrayOfByte = new byte[NumHashedBytes];
                System.Array.Copy(digest, arrayOfByte, NumHashedBytes);
                // NoPadding and NoWrap keep the output free of '=' and line breaks, so Substring
                // counts only Base64 characters.
                string str = Base64.EncodeToString(arrayOfByte, Base64Flags.NoPadding | Base64Flags.NoWrap);
                str = str.Substring(0, NumBase64Char);
                return str;
            }
            catch (NoSuchAlgorithmException) { }
            return null;
        }
    }
}
