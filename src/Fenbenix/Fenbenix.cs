using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace Fenbenix
{
  public static class Manifest
  {
    public static string Version => typeof(Manifest).Assembly.GetName().Version.ToString(3);

    /// <summary>
    /// The registration site, from REGISTRATION_SITE; by default the stand-in in stubs/ on this machine.
    /// </summary>
    public static string RegistrationSite => Environment.GetEnvironmentVariable("REGISTRATION_SITE") ?? "http://localhost:8150";
  }

  public class User
  {
    public static User Default { get; } = new User();

    public string UserName => Environment.UserName;
  }
}

namespace Fenbenix.Helpers
{
  public static class Helper
  {
    public static Random Rand => Random.Shared;
  }

  public static class Generator
  {
    public static DateTimeOffset DateTimeOffset => System.DateTimeOffset.UtcNow;

    public static DateTime DateTime => System.DateTime.UtcNow;

    public static DateTime Yesterday => System.DateTime.UtcNow.Date.AddDays(-1);
  }

  public static class Converter
  {
    public static DateTimeOffset ToDateTimeOffset(long unixSeconds) => DateTimeOffset.FromUnixTimeSeconds(unixSeconds);
  }

  public static class Formatter
  {
    public static byte[] ToByteArray(long value) => BitConverter.GetBytes(value);

    public static byte[] ToByteArray(DateTimeOffset value) => BitConverter.GetBytes(value.ToUnixTimeSeconds());
  }

  public static class Extensions
  {
    /// <summary>
    /// The whole quotient; the remainder goes out.
    /// </summary>
    public static double DivRem(this double value, int divisor, out double remainder)
    {
      var quotient = Math.Floor(value / divisor);
      remainder = value - quotient * divisor;
      return quotient;
    }

    public static double Mul(this double value, int factor) => value * factor;

    public static byte[] Base16ToByte(this string hex) => Convert.FromHexString(hex);
  }
}

namespace Fenbenix.Crypto
{
  public class Crypto
  {
    public static Crypto Instance { get; } = new Crypto();

    public string GetHexString(byte[] bytes) => Convert.ToHexString(bytes);

    /// <summary>
    /// Checks the ECDSA signature over the data followed by the key; false when it cannot.
    /// </summary>
    public bool Verify(IntPtr data, int length, byte[] key, IntPtr signature, byte[] publicKey)
    {
      var message = new byte[length + key.Length];
      Marshal.Copy(data, message, 0, length);
      key.CopyTo(message, length);

      try
      {
        using var ecdsa = ECDsa.Create();
        ecdsa.ImportSubjectPublicKeyInfo(publicKey, out _);
        return ecdsa.VerifyData(message, BitConverter.GetBytes(signature.ToInt64()), HashAlgorithmName.SHA256);
      }
      catch (CryptographicException)
      {
        return false;
      }
    }
  }
}

namespace Fenbenix.Certificates
{
  public static class Constants
  {
    /// <summary>
    /// The maker's key is not known here, so it stays empty and Crypto.Verify refuses.
    /// </summary>
    public static readonly byte[] SubscriptionPublicKey = Array.Empty<byte>();
  }
}
