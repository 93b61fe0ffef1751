/*
 * Holds the unlock state and the object store behind the program. Tables pairs the admin account
 * store for one chain type with the password rules. Accounts writes and checks a salted PBKDF2
 * hash in a per-chain file under the user's application data folder. SwiftHandler turns an HTTP
 * method on a request path into a file write, read or delete under the configured data store.
 * Verify returns false while the account file is missing, so Create must run before any password
 * can pass.
 */
using MelviVex.DataLayer;
using MelviVex.Server;
using MelviVex.Server.Properties;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace MelviVex.Engine
{
  public class Tables
  {
    public Tables(LWallet.ChainType chainType)
    {
      Accounts = new Accounts(chainType);
    }

    public Accounts Accounts { get; }

    public Rules Rules { get; } = new Rules();
  }

  /// <summary>
  /// The admin account: a salt and a PBKDF2 hash of its password in one file per chain type.
  /// </summary>
  public class Accounts
  {
    private const int Iterations = 100000;
    private readonly string mPath;

    public Accounts(LWallet.ChainType chainType)
    {
      // The file name comes from the enum's name, so Mainnet gives MelviVex/Mainnet.account. The
      // folder is created by Create, not here.
      mPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
        "MelviVex", $"{chainType}.account");
    }

    public bool AccountExists => File.Exists(mPath);

    public void Create(string password)
    {
      // A fresh 16-byte salt on each Create means calling it again with the same password still
      // writes a different hash, replacing the old file.
      var salt = RandomNumberGenerator.GetBytes(16);
      Directory.CreateDirectory(Path.GetDirectoryName(mPath));
      File.WriteAllLines(mPath, new[] { Convert.ToBase64String(salt), Convert.ToBase64String(Hash(password, salt)) });
    }

    public bool Verify(string password)
    {
      if (!AccountExists)
        return false;

      var lines = File.ReadAllLines(mPath);
      var hash = Hash(password, Convert.FromBase64String(lines[0]));
      return CryptographicOperations.FixedTimeEquals(hash, Convert.FromBase64String(lines[1]));
    }

    private static byte[] Hash(string password, byte[] salt)
    {
      // SHA-256 at 100000 iterations yields 32 bytes. Changing the iteration count or the length
      // makes every existing account file fail Verify.
      return Rfc2898DeriveBytes.Pbkdf2(password, salt, Iterations, HashAlgorithmName.SHA256, 32);
    }
  }

  /// <summary>
  /// The password rules over the password being typed.
  /// </summary>
  public class Rules
  {
    public string Password { get; set; } = "";

    public bool PassHasValues => Password.Length > 0;

    public bool PassHasLowers => Password.Any(char.IsLower);

    public bool PassHasUppers => Password.Any(char.IsUpper);

    public bool PassHasNumbers => Password.Any(char.IsDigit);

    public bool PassHasNoSpaces => !Password.Any(char.IsWhiteSpace);

    public bool PassLength8 => Password.Length >= 8;
  }

  /// <summary>
  /// An object store under Settings.Default.DataStore: the request's path names the file.
  /// </summary>
  public class SwiftHandler : ISwiftHandler
  {
    public async Task<SwiftResponse> Process(SwiftRequest request)
    {
      // Leading slashes are trimmed so that Path.Combine keeps the data store as the base;
      // /box/one becomes the store folder plus box/one.
      var path = Path.Combine(Settings.Default.DataStore, request.Path.TrimStart('/'));

      switch (request.Method)
      {
        case "PUT":
          // PUT creates any missing parent folders, then overwrites the file whole and answers 201
          // whether or not the file existed before.
          Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
          await File.WriteAllBytesAsync(path, request.Body);
          return new SwiftResponse(201);

        case "GET":
          // GET answers 200 with the file's bytes, or 404 with an empty body.
          return File.Exists(path) ? new SwiftResponse(200, await File.ReadAllBytesAsync(path)) : new SwiftResponse(404);

        case "DELETE":
          // DELETE answers 404 for a missing file and 204 once it is removed.
          if (!File.Exists(path))
            return new SwiftResponse(404);

          File.Delete(path);
          return new SwiftResponse(204);

        default:
          // Any other method, POST among them, gets 405.
          return new SwiftResponse(405);
      }
    }
  }
}
