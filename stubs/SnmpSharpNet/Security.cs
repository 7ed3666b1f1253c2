// Stands in for the outside SNMP library "SnmpSharpNet": the SNMPv3 User-based Security Model
// (RFC 3414: password to key, HMAC-MD5-96 and HMAC-SHA-96, CBC-DES), AES-CFB privacy (RFC 3826,
// with the key extension of the AES-192/256 draft) and 3DES-EDE (draft 3DES USM), written from
// those documents.
using System;
using System.Security.Cryptography;

namespace SnmpSharpNet
{
	/// <summary>Keyed-hash authentication of a whole SNMPv3 message (RFC 3414 6 and 7).</summary>
	public abstract class AuthenticationDigestBase : IAuthenticationDigest
	{
		private const int PASSWORD_EXPANSION = 1048576;

		public int DigestLength { get { return 12; } }
		public abstract string Name { get; }

		protected abstract HashAlgorithm CreateHash();
		protected abstract HMAC CreateHmac(byte[] key);

		public byte[] ComputeHash(byte[] data, int offset, int count)
		{
			using (HashAlgorithm hash = CreateHash())
			{
				return hash.ComputeHash(data, offset, count);
			}
		}

		/// <summary>RFC 3414 A.2: hash of the password repeated to 1 MB, then localized to the engine.</summary>
		public byte[] PasswordToKey(byte[] passwordString, byte[] engineID)
		{
			if (passwordString == null || passwordString.Length < 1)
			{
				throw new SnmpAuthenticationException("Secret is empty.");
			}
			byte[] userKey;
			using (HashAlgorithm hash = CreateHash())
			{
				byte[] block = new byte[64];
				int index = 0;
				for (int count = 0; count < PASSWORD_EXPANSION; count += block.Length)
				{
					for (int i = 0; i < block.Length; i++)
					{
						block[i] = passwordString[index++ % passwordString.Length];
					}
					hash.TransformBlock(block, 0, block.Length, null, 0);
				}
				hash.TransformFinalBlock(new byte[0], 0, 0);
				userKey = hash.Hash;
			}
			return LocalizeKey(userKey, engineID ?? new byte[0]);
		}

		public byte[] LocalizeKey(byte[] userKey, byte[] engineID)
		{
			byte[] data = new byte[userKey.Length * 2 + engineID.Length];
			Array.Copy(userKey, 0, data, 0, userKey.Length);
			Array.Copy(engineID, 0, data, userKey.Length, engineID.Length);
			Array.Copy(userKey, 0, data, userKey.Length + engineID.Length, userKey.Length);
			return ComputeHash(data, 0, data.Length);
		}

		public byte[] authenticate(byte[] userPassword, byte[] engineId, byte[] wholeMessage)
		{
			return authenticate(PasswordToKey(userPassword, engineId), wholeMessage);
		}

		/// <summary>HMAC of the message (with zeroed authentication parameters), first 12 octets.</summary>
		public byte[] authenticate(byte[] authKey, byte[] wholeMessage)
		{
			using (HMAC hmac = CreateHmac(authKey))
			{
				byte[] digest = hmac.ComputeHash(wholeMessage);
				byte[] result = new byte[DigestLength];
				Array.Copy(digest, result, DigestLength);
				return result;
			}
		}

		/// <summary>wholeMessage must hold the message with its authentication parameters zeroed.</summary>
		public bool authenticateIncomingMsg(byte[] authentiationSecret, byte[] engineId, byte[] authenticationParameters, MutableByte wholeMessage)
		{
			return authenticateIncomingMsg(PasswordToKey(authentiationSecret, engineId), authenticationParameters, wholeMessage);
		}

		public bool authenticateIncomingMsg(byte[] authKey, byte[] authenticationParameters, MutableByte wholeMessage)
		{
			if (authenticationParameters == null || authenticationParameters.Length != DigestLength)
			{
				return false;
			}
			byte[] expected = authenticate(authKey, wholeMessage.Value);
			int difference = 0;
			for (int i = 0; i < DigestLength; i++)
			{
				difference |= expected[i] ^ authenticationParameters[i];
			}
			return difference == 0;
		}
	}

	public class AuthenticationMD5 : AuthenticationDigestBase
	{
		public override string Name { get { return "HMAC-MD5"; } }
		protected override HashAlgorithm CreateHash() { return MD5.Create(); }
		protected override HMAC CreateHmac(byte[] key) { return new HMACMD5(key); }
	}

	public class AuthenticationSHA1 : AuthenticationDigestBase
	{
		public override string Name { get { return "HMAC-SHA1"; } }
		protected override HashAlgorithm CreateHash() { return SHA1.Create(); }
		protected override HMAC CreateHmac(byte[] key) { return new HMACSHA1(key); }
	}

	public static class Authentication
	{
		public static IAuthenticationDigest GetInstance(AuthenticationDigests authProtocol)
		{
			switch (authProtocol)
			{
				case AuthenticationDigests.MD5: return new AuthenticationMD5();
				case AuthenticationDigests.SHA1: return new AuthenticationSHA1();
				default: return null;
			}
		}
	}

	/// <summary>Encrypts and decrypts the scoped PDU of an SNMPv3 message.</summary>
	public abstract class PrivacyProtocolBase
	{
		private static readonly Random random = new Random();
		private long salt;

		protected PrivacyProtocolBase()
		{
			byte[] seed = new byte[8];
			lock (random)
			{
				random.NextBytes(seed);
			}
			salt = BitConverter.ToInt64(seed, 0);
		}

		/// <summary>Localized key length the cipher needs (key plus pre-IV where used).</summary>
		public abstract int MinimumKeyLength { get; }

		public abstract byte[] Encrypt(byte[] data, byte[] key, int engineBoots, int engineTime, out byte[] privacyParameters);
		public abstract byte[] Decrypt(byte[] data, byte[] key, int engineBoots, int engineTime, byte[] privacyParameters);

		protected long NextSalt() { return System.Threading.Interlocked.Increment(ref salt); }

		/// <summary>Localized privacy key, lengthened where the hash gives too few octets.</summary>
		public virtual byte[] PasswordToKey(byte[] secret, byte[] engineId, AuthenticationDigestBase digest)
		{
			byte[] key = digest.PasswordToKey(secret, engineId);
			while (key.Length < MinimumKeyLength)
			{
				byte[] more = ExtendKey(key, engineId, digest);
				byte[] longer = new byte[key.Length + more.Length];
				Array.Copy(key, longer, key.Length);
				Array.Copy(more, 0, longer, key.Length, more.Length);
				key = longer;
			}
			return key;
		}

		/// <summary>AES-192/256 USM draft: the key is followed by the hash of itself.</summary>
		protected virtual byte[] ExtendKey(byte[] key, byte[] engineId, AuthenticationDigestBase digest)
		{
			return digest.ComputeHash(key, 0, key.Length);
		}

		protected static void WriteInt32(byte[] buffer, int offset, long value)
		{
			for (int i = 3; i >= 0; i--, value >>= 8)
			{
				buffer[offset + i] = (byte)(value & 0xFF);
			}
		}

		public static PrivacyProtocolBase GetInstance(PrivacyProtocols privProtocol)
		{
			switch (privProtocol)
			{
				case PrivacyProtocols.DES: return new PrivacyDES();
				case PrivacyProtocols.AES128: return new PrivacyAES(16);
				case PrivacyProtocols.AES192: return new PrivacyAES(24);
				case PrivacyProtocols.AES256: return new PrivacyAES(32);
				case PrivacyProtocols.TripleDES: return new PrivacyTripleDES();
				default: return null;
			}
		}
	}

	/// <summary>RFC 3414 8.1.1: CBC-DES; salt = engineBoots || counter; IV = pre-IV XOR salt.</summary>
	public class PrivacyDES : PrivacyProtocolBase
	{
		public override int MinimumKeyLength { get { return 16; } }
		protected virtual int KeyLength { get { return 8; } }

		protected virtual SymmetricAlgorithm CreateCipher() { return DES.Create(); }

		public override byte[] Encrypt(byte[] data, byte[] key, int engineBoots, int engineTime, out byte[] privacyParameters)
		{
			privacyParameters = new byte[8];
			WriteInt32(privacyParameters, 0, engineBoots);
			WriteInt32(privacyParameters, 4, NextSalt());
			int length = (data.Length + 7) / 8 * 8;
			byte[] padded = new byte[length];
			Array.Copy(data, padded, data.Length);
			return transform(padded, key, privacyParameters, true);
		}

		public override byte[] Decrypt(byte[] data, byte[] key, int engineBoots, int engineTime, byte[] privacyParameters)
		{
			if (privacyParameters == null || privacyParameters.Length != 8 || data.Length % 8 != 0)
			{
				throw new SnmpPrivacyException("Invalid DES encrypted data.");
			}
			return transform(data, key, privacyParameters, false);
		}

		private byte[] transform(byte[] data, byte[] key, byte[] salt, bool encrypt)
		{
			if (key.Length < MinimumKeyLength)
			{
				throw new SnmpPrivacyException("Privacy key is too short.");
			}
			byte[] cipherKey = new byte[KeyLength];
			Array.Copy(key, cipherKey, KeyLength);
			byte[] iv = new byte[8];
			for (int i = 0; i < 8; i++)
			{
				iv[i] = (byte)(key[KeyLength + i] ^ salt[i]);
			}
			using (SymmetricAlgorithm cipher = CreateCipher())
			{
				cipher.Mode = CipherMode.CBC;
				cipher.Padding = PaddingMode.None;
				using (ICryptoTransform transform = encrypt ? createEncryptor(cipher, cipherKey, iv) : createDecryptor(cipher, cipherKey, iv))
				{
					return transform.TransformFinalBlock(data, 0, data.Length);
				}
			}
		}

		// Weak DES keys are refused by Key/CreateEncryptor(key, iv); the SNMP keys come from a hash and
		// are used as they are.
		private static ICryptoTransform createEncryptor(SymmetricAlgorithm cipher, byte[] key, byte[] iv)
		{
			try { return cipher.CreateEncryptor(key, iv); }
			catch (CryptographicException) { throw new SnmpPrivacyException("Privacy key is a weak key."); }
		}

		private static ICryptoTransform createDecryptor(SymmetricAlgorithm cipher, byte[] key, byte[] iv)
		{
			try { return cipher.CreateDecryptor(key, iv); }
			catch (CryptographicException) { throw new SnmpPrivacyException("Privacy key is a weak key."); }
		}
	}

	/// <summary>3DES-EDE in CBC mode: 24 octet key and 8 octet pre-IV from a 32 octet localized key.</summary>
	public class PrivacyTripleDES : PrivacyDES
	{
		public override int MinimumKeyLength { get { return 32; } }
		protected override int KeyLength { get { return 24; } }
		protected override SymmetricAlgorithm CreateCipher() { return TripleDES.Create(); }

		/// <summary>3DES USM draft: the next part is the localized key of the key itself.</summary>
		protected override byte[] ExtendKey(byte[] key, byte[] engineId, AuthenticationDigestBase digest)
		{
			byte[] last = new byte[digest.ComputeHash(new byte[0], 0, 0).Length];
			Array.Copy(key, key.Length - last.Length, last, 0, last.Length);
			return digest.PasswordToKey(last, engineId);
		}
	}

	/// <summary>RFC 3826: AES in 128 bit CFB mode; IV = engineBoots || engineTime || 64 bit salt.</summary>
	public class PrivacyAES : PrivacyProtocolBase
	{
		private readonly int keyLength;

		public PrivacyAES(int keyLength) { this.keyLength = keyLength; }

		public override int MinimumKeyLength { get { return keyLength; } }

		public override byte[] Encrypt(byte[] data, byte[] key, int engineBoots, int engineTime, out byte[] privacyParameters)
		{
			privacyParameters = BitConverter.GetBytes(NextSalt());
			if (BitConverter.IsLittleEndian)
			{
				Array.Reverse(privacyParameters);
			}
			return transform(data, key, engineBoots, engineTime, privacyParameters, true);
		}

		public override byte[] Decrypt(byte[] data, byte[] key, int engineBoots, int engineTime, byte[] privacyParameters)
		{
			if (privacyParameters == null || privacyParameters.Length != 8)
			{
				throw new SnmpPrivacyException("Invalid AES privacy parameters.");
			}
			return transform(data, key, engineBoots, engineTime, privacyParameters, false);
		}

		private byte[] transform(byte[] data, byte[] key, int engineBoots, int engineTime, byte[] salt, bool encrypt)
		{
			if (key.Length < keyLength)
			{
				throw new SnmpPrivacyException("Privacy key is too short.");
			}
			byte[] cipherKey = new byte[keyLength];
			Array.Copy(key, cipherKey, keyLength);
			byte[] feedback = new byte[16];
			WriteInt32(feedback, 0, engineBoots);
			WriteInt32(feedback, 4, engineTime);
			Array.Copy(salt, 0, feedback, 8, 8);
			byte[] result = new byte[data.Length];
			using (Aes aes = Aes.Create())
			{
				aes.Mode = CipherMode.ECB;
				aes.Padding = PaddingMode.None;
				using (ICryptoTransform block = aes.CreateEncryptor(cipherKey, new byte[16]))
				{
					byte[] stream = new byte[16];
					for (int offset = 0; offset < data.Length; offset += 16)
					{
						block.TransformBlock(feedback, 0, 16, stream, 0);
						int count = Math.Min(16, data.Length - offset);
						for (int i = 0; i < count; i++)
						{
							result[offset + i] = (byte)(data[offset + i] ^ stream[i]);
						}
						// CFB: the next block is encrypted from this block's cipher text.
						Array.Copy(encrypt ? result : data, offset, feedback, 0, count);
					}
				}
			}
			return result;
		}
	}
}
