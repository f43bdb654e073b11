/*
 * Implements password-based PDF standard security. It pads the user and owner passwords, derives
 * the owner value, the file encryption key and the user value with MD5 and RC4, and checks
 * supplied passwords against the /U and /O values read from a file, using SHA-256 and an iterated
 * hash for 256-bit keys. InitializeKeys must run PreparePasswords, ComputeOwnerKey,
 * ComputeEncryptionKey and ComputeUserKey in that order, because each step reads the previous
 * one's output. The static Initialize reads an encryption dictionary, builds an RC4 or AES
 * subclass, and authorizes the password as user first, then as owner. SetupRC4 and EncryptRC4
 * share one RC4 state array, and each EncryptRC4 call in this class follows its own SetupRC4 call.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Exceptions;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Core.Security
{
  public abstract class PdfStandardSecurityHandler : PdfSecurityHandler
  {
    /// <summary>
    /// When false, ComputeEncryptionKey appends four 0xFF bytes to its hash input, which changes
    /// the resulting key.
    /// </summary>
    bool encryptMetadata;
    string userPassword;
    string ownerPassword;
    int keySize;
    int revision;
    bool initialized;
    long permission;
    /// <summary>
    /// File key built by ComputeEncryptionKey; GetObjectEncryptionKey hashes it together with each
    /// object's numbers.
    /// </summary>
    byte[] encryptionKey;
    /// <summary>
    /// Length of per-object keys, set in InitializeKeys: 16 for 128-bit keys, otherwise the file
    /// key length plus 5, capped at 16.
    /// </summary>
    int objectKeyLength;
    /// <summary>
    /// A new instance is created in InitializeKeys and in OwnerAuthorization, and it is reused for
    /// every MD5 hash after that.
    /// </summary>
    internal MD5 md5;
    /// <summary>
    /// PdfDocEncoding bytes of the user password, or the 32 bytes recovered by OwnerAuthorization;
    /// PreparePasswords pads these bytes, not the string.
    /// </summary>
    byte[] userPasswordBytes;

    //padding string
    byte[] padding;

    /// <summary>
    /// RC4 permutation written by SetupRC4, then consumed and reshuffled by EncryptRC4.
    /// </summary>
    protected byte[] stateRC4;

    /// <summary>
    /// 32-byte owner value, written out as /O; it is either computed from the passwords or copied
    /// from a file's /O.
    /// </summary>
    protected byte[] ownerKey;
    byte[] paddedOwnerPassword;
    /// <summary>
    /// 32-byte user value, written out as /U and compared with a file's /U during authorization.
    /// </summary>
    protected byte[] userKey;
    byte[] paddedUserPassword;

    public PdfStandardSecurityHandler()
    {
      // 32-byte pad appended to short passwords. It becomes the whole padded password when none is
      // given, and it is hashed or encrypted into the user value.
      this.padding = new byte[] { 0x28, 0xBF, 0x4E, 0x5E, 0x4E, 0x75, 0x8A, 0x41, 0x64, 0x00, 0x4E, 0x56, 0xFF, 0xFA, 0x01, 0x08, 0x2E, 0x2E, 0x00, 0xB6, 0xD0, 0x68, 0x3E, 0x80, 0x2F, 0x0C, 0xA9, 0xFE, 0x64, 0x53, 0x69, 0x7A };

      this.stateRC4 = new byte[256];

      this.ownerKey = new byte[32];
      this.paddedOwnerPassword = new byte[32];
      this.userKey = new byte[32];
      this.paddedUserPassword = new byte[32];

      // Default permission bits, kept until a caller or the /P entry replaces them; the Enable
      // properties change single bits in it.
      this.permission = 4294967292L;
      this.userPassword = null;
      this.ownerPassword = null;
      this.keySize = 128;
      this.encryptMetadata = true;
    }

    public bool EncryptMetadata
    {
      get
      {
        return this.encryptMetadata;
      }
      set
      {
        this.encryptMetadata = value;

        if (!this.encryptMetadata && this.keySize == 40) //unencrypted metadata require 128bit and more encryption
        {
          this.keySize = 128;
        }
      }
    }

    public string UserPassword
    {
      get
      {
        return this.userPassword;
      }
      set
      {
        // Setting the string also refreshes the cached bytes, so a later InitializeKeys picks up
        // the new password; null clears them, and PreparePasswords then falls back to the pad.
        this.userPassword = value;

        if (this.userPassword != null)
        {
          this.userPasswordBytes = PdfTextEncoding.PdfDocEncoding.GetBytes(this.userPassword);
        }
        else
        {
          this.userPasswordBytes = null;
        }
      }
    }

    public string OwnerPassword
    {
      get
      {
        return this.ownerPassword;
      }

      set
      {
        this.ownerPassword = value;
      }
    }

    public virtual int KeySize
    {
      get
      {
        return this.keySize;
      }
      set
      {
        this.keySize = value;
      }
    }

    /// <summary>
    /// Setting a flag ORs its bit into permission, and clearing it ANDs with the complement,
    /// leaving all other bits as they are; the seven flag properties below follow the same pattern
    /// with their own bits.
    /// </summary>
    public bool EnablePrint
    {
      get
      {
        return ((this.permission & 0x4L) == 0x4L);
      }

      set
      {
        if (value == true)
        {
          this.permission = this.permission | (long)0x4L;
        }
        else
        {
          this.permission = this.permission & ~(long)0x4L;
        }
      }
    }

    public bool HighQualityPrint
    {
      get
      {
        return ((this.permission & 0x800L) == 0x800L);
      }

      set
      {
        if (value == true)
        {
          this.permission = this.permission | (long)0x800L;
        }
        else
        {
          this.permission = this.permission & ~(long)0x800L;
        }
      }
    }

    public bool EnableDocumentChange
    {
      get
      {
        return ((this.permission & 0x8L) == 0x8L);
      }

      set
      {
        if (value == true)
        {
          this.permission = this.permission | (long)0x8L;
        }
        else
        {
          this.permission = this.permission & ~(long)0x8L;
        }
      }
    }

    public bool EnableAnnotationsAndFieldsEdit
    {
      get
      {
        return ((this.permission & 0x20L) == 0x20L);
      }

      set
      {
        if (value == true)
        {
          this.permission = this.permission | (long)0x20L;
        }
        else
        {
          this.permission = this.permission & ~(long)0x20L;
        }
      }
    }

    public bool EnableFormsFill
    {
      get
      {
        return ((this.permission & 0x100L) == 0x100L);
      }

      set
      {
        if (value == true)
        {
          this.permission = this.permission | (long)0x100L;
        }
        else
        {
          this.permission = this.permission & ~(long)0x100L;
        }
      }
    }

    public bool EnableDocumentAssembly
    {
      get
      {
        return ((this.permission & 0x400L) == 0x400L);
      }

      set
      {
        if (value == true)
        {
          this.permission = this.permission | (long)0x400L;
        }
        else
        {
          this.permission = this.permission & ~(long)0x400L;
        }
      }
    }

    public bool EnableContentExtraction
    {
      get
      {
        return ((this.permission & 0x10L) == 0x10L);
      }

      set
      {
        if (value == true)
        {
          this.permission = this.permission | (long)0x10L;
        }
        else
        {
          this.permission = this.permission & ~(long)0x10L;
        }
      }
    }

    public bool EnableContentExtractionForAccessibility
    {
      get
      {
        return ((this.permission & 0x200L) == 0x200L);
      }

      set
      {
        if (value == true)
        {
          this.permission = this.permission | (long)0x200L;
        }
        else
        {
          this.permission = this.permission & ~(long)0x200L;
        }
      }
    }

    internal int Revision
    {
      get
      {
        return this.revision;
      }
      set
      {
        this.revision = value;
      }
    }

    internal bool Initialized
    {
      get
      {
        return this.initialized;
      }
      set
      {
        this.initialized = value;
      }
    }

    /// <summary>
    /// Replaces every bit at once, so flags set earlier through the Enable properties are lost;
    /// ComputeEncryptionKey reads only its low 32 bits.
    /// </summary>
    internal long Permission
    {
      get
      {
        return this.permission;
      }
      set
      {
        this.permission = value;
      }
    }

    internal override void Initialize()
    {
      // Passing null makes ComputeOwnerKey derive the owner value from the passwords instead of
      // copying it from a file.
      this.InitializeKeys(null);
    }

    /// <summary>
    /// The padded passwords feed the owner value, the owner value is hashed into the file key, and
    /// the file key encrypts the user value. DocumentID, revision, keySize and permission must be
    /// set beforehand because they all enter the hashes.
    /// </summary>
    internal virtual void InitializeKeys(byte[] ownerKeyValue)
    {
      this.md5 = new MD5();

      this.PreparePasswords();
      this.ComputeOwnerKey(ownerKeyValue);
      this.ComputeEncryptionKey();
      this.ComputeUserKey();

      if (this.keySize == 128)
      {
        this.objectKeyLength = 16;
      }
      else
      {
        // Example: a 40-bit key gives a 5-byte file key, so objects get min(5 + 5, 16) = 10 bytes;
        // a 96-bit key gives min(12 + 5, 16) = 16.
        this.objectKeyLength = Math.Min(this.encryptionKey.Length + 5, 16);
      }
    }

    void PreparePasswords()
    {
      // Builds both 32-byte padded passwords from up to 32 password bytes followed by pad bytes
      // for the rest; a password of 32 bytes or more is cut at 32 and gets no pad.
      if (this.userPasswordBytes == null)
      {
        Array.Copy(this.padding, 0, this.paddedUserPassword, 0, 32);
      }
      else
      {
        Array.Copy(this.userPasswordBytes, 0, this.paddedUserPassword, 0, Math.Min(this.userPasswordBytes.Length, 32));

        if (this.userPasswordBytes.Length < 32)
        {
          Array.Copy(this.padding, 0, this.paddedUserPassword, this.userPassword.Length, 32 - this.userPasswordBytes.Length);
        }
      }

      // An empty owner password is treated like a missing one and becomes the bare pad.
      byte[] tempOwnerPasswordBytes = (this.ownerPassword != null) ? PdfTextEncoding.PdfDocEncoding.GetBytes(this.ownerPassword) : null;

      if (tempOwnerPasswordBytes == null || tempOwnerPasswordBytes.Length == 0)
      {
        Array.Copy(this.padding, 0, this.paddedOwnerPassword, 0, 32);
      }
      else
      {
        Array.Copy(tempOwnerPasswordBytes, 0, this.paddedOwnerPassword, 0, Math.Min(tempOwnerPasswordBytes.Length, 32));

        if (this.ownerPassword.Length < 32)
        {
          Array.Copy(this.padding, 0, this.paddedOwnerPassword, this.ownerPassword.Length, 32 - this.ownerPassword.Length);
        }
      }
    }

    void ComputeEncryptionKey()
    {
      // Example: keySize 128 gives 16 bytes, 96 gives 12, and 40 or any other value gives 5.
      this.encryptionKey = new byte[this.keySize == 128 ? 16 : (this.keySize > 40 && this.keySize < 128 ? this.keySize / 8 : 5)];

      MemoryStream stream = new MemoryStream();

      // The hash input is the padded user password, the owner value, four permission bytes, the
      // document ID if present, and optionally four 0xFF bytes; changing this order changes every
      // derived key.
      stream.Write(this.paddedUserPassword, 0, this.paddedUserPassword.Length);
      stream.Write(this.ownerKey, 0, this.ownerKey.Length);

      long permissionValue = this.Permission;
      byte[] permissionBytes = new byte[4];
      // The low 32 bits are written little-endian, so a permission of 0x12345678 becomes 78 56 34
      // 12; higher bits of the long are dropped.
      permissionBytes[0] = (byte)permissionValue;
      permissionBytes[1] = (byte)(permissionValue >> 8);
      permissionBytes[2] = (byte)(permissionValue >> 16);
      permissionBytes[3] = (byte)(permissionValue >> 24);
      stream.Write(permissionBytes, 0, 4);

      if (this.documentID != null)
        stream.Write(this.documentID, 0, this.documentID.Length);

      if (this.encryptMetadata == false)
      {
        stream.WriteByte(0xff);
        stream.WriteByte(0xff);
        stream.WriteByte(0xff);
        stream.WriteByte(0xff);
      }

      byte[] hash = this.md5.ComputeHash(stream.ToArray());
      // Only the first key-length bytes of the 16-byte MD5 digest are kept.
      Array.Copy(hash, 0, this.encryptionKey, 0, this.encryptionKey.Length);

      if (this.keySize == 128 || this.revision == 3)
      {
        // For 128-bit keys or revision 3, the key is rehashed 50 times at the same length: for
        // example, 5 bytes go in and the first 5 digest bytes come back.
        for (int i = 0; i < 50; i++)
        {
          Array.Copy(this.md5.ComputeHash(this.encryptionKey), 0, this.encryptionKey, 0, this.encryptionKey.Length);
          this.md5.Reset();
        }
      }
    }

    void ComputeOwnerKey(byte[] ownerKeyValue)
    {
      // With no file value, the owner value is the padded user password RC4-encrypted under a key
      // taken from the MD5 of the padded owner password.
      if (ownerKeyValue == null)
      {
        byte[] tempBytes = this.md5.ComputeHash(this.paddedOwnerPassword);

        if (this.keySize == 128 || this.revision == 3)
        {
          for (int i = 0; i < 50; i++)
          {
            tempBytes = this.md5.ComputeHash(tempBytes);
          }
        }

        // Only 16 or 5 bytes are taken here, depending only on whether keySize is 128.
        byte[] rc4Key = new byte[this.keySize == 128 ? 16 : 5];
        Array.Copy(tempBytes, 0, rc4Key, 0, rc4Key.Length);

        SetupRC4(rc4Key, 0, rc4Key.Length);
        this.EncryptRC4(this.paddedUserPassword, 0, this.ownerKey.Length, this.ownerKey);

        if (this.keySize == 128 || this.revision == 3)
        {
          // Nineteen more passes re-encrypt the owner value in place, each under the base key with
          // every byte XORed by the pass number 1 to 19; OwnerAuthorization undoes these passes in
          // reverse.
          for (int i = 1; i < 20; i++)
          {
            for (int j = 0; j < rc4Key.Length; j++)
            {
              rc4Key[j] = (byte)(tempBytes[j] ^ i);
            }

            SetupRC4(rc4Key, 0, rc4Key.Length);
            this.EncryptRC4(this.ownerKey, 0, this.ownerKey.Length, this.ownerKey);
          }
        }
      }
      else
      {
        // Copies the first 32 bytes of the file's /O, so that array must hold at least 32 bytes;
        // the reading path checks this.
        Array.Copy(ownerKeyValue, 0, this.ownerKey, 0, this.ownerKey.Length);
      }
    }

    void ComputeUserKey()
    {
      if (this.keySize == 128 || this.revision == 3)
      {
        // For 128-bit keys or revision 3, the MD5 of the pad plus the document ID gives 16 bytes.
        // These are RC4-encrypted under the file key, then 19 more times under XOR-altered keys,
        // as for the owner value.
        MemoryStream stream2 = new MemoryStream();
        stream2.Write(this.padding, 0, this.padding.Length);

        if (this.documentID != null)
          stream2.Write(this.documentID, 0, this.documentID.Length);

        byte[] hash2 = this.md5.ComputeHash(stream2.ToArray());
        Array.Copy(hash2, 0, this.userKey, 0, 16);

        SetupRC4(this.encryptionKey, 0, this.encryptionKey.Length);
        this.EncryptRC4(this.userKey, 0, this.userKey.Length, this.userKey);

        for (int i = 1; i < 20; i++)
        {
          for (int j = 0; j < this.encryptionKey.Length; j++)
          {
            // hash2 is reused as the altered-key buffer; only its first encryptionKey.Length bytes
            // are written and passed to SetupRC4.
            hash2[j] = (byte)(this.encryptionKey[j] ^ i);
          }

          SetupRC4(hash2, 0, this.encryptionKey.Length);
          this.EncryptRC4(this.userKey, 0, 16, this.userKey);
        }

        Random rand = new Random();

        // Bytes 16 to 31 are random filler, so EncryptionAuthorization compares only the first 16
        // bytes in this mode.
        for (int i = 16; i < 32; i++)
        {
          this.userKey[i] = (byte)(rand.Next(256));
        }

        return;
      }

      // In all other cases the user value is the pad RC4-encrypted under the file key, and all 32
      // bytes are compared.
      SetupRC4(this.encryptionKey, 0, this.encryptionKey.Length);
      this.EncryptRC4(this.padding, 0, this.padding.Length, this.userKey);
    }

    /// <summary>
    /// The per-object key is the MD5 of the file key, the low three bytes of the object number, the
    /// low two bytes of the generation and an optional salt, cut to objectKeyLength. Example:
    /// object 0x012345 with generation 0 appends 45 23 01 00 00.
    /// </summary>
    protected byte[] GetObjectEncryptionKey(int objectID, int generationNumber, byte[] salt)
    {
      byte[] temp = new byte[5];

      temp[0] = (byte)objectID;
      temp[1] = (byte)(objectID >> 8);
      temp[2] = (byte)(objectID >> 16);

      temp[3] = (byte)generationNumber;
      temp[4] = (byte)(generationNumber >> 8);

      MemoryStream stream = new MemoryStream();
      stream.Write(this.encryptionKey, 0, this.encryptionKey.Length);
      stream.Write(temp, 0, temp.Length);

      if (salt != null)
        stream.Write(salt, 0, salt.Length);

      byte[] hash = this.md5.ComputeHash(stream.ToArray());
      // objectKeyLength is at most 16, the MD5 digest size, so the copy stays in range; it is only
      // set once InitializeKeys has run.
      byte[] resizedHash = new byte[this.objectKeyLength];

      Array.Copy(hash, 0, resizedHash, 0, this.objectKeyLength);

      return resizedHash;
    }

    /// <summary>
    /// RC4 key schedule: the identity permutation is shuffled while cycling through the key bytes,
    /// so a 5-byte key is reused about 51 times across the 256 steps.
    /// </summary>
    protected void SetupRC4(byte[] key, int offset, int length)
    {
      int index1 = 0;
      int index2 = 0;

      for (int i = 0; i < 256; i++)
      {
        this.stateRC4[i] = (byte)i;
      }

      byte tmpByte;

      for (int i = 0; i < 256; ++i)
      {
        // Addition binds tighter than &, so the whole sum is reduced modulo 256.
        index2 = key[index1 + offset] + stateRC4[i] + index2 & 255;
        tmpByte = stateRC4[i];
        stateRC4[i] = stateRC4[index2];
        stateRC4[index2] = tmpByte;

        index1 = (index1 + 1) % length;
      }
    }

    /// <summary>
    /// Both indices restart at zero on every call, so each call runs from the current permutation.
    /// In-place use works with offset 0 because each byte is read before it is written.
    /// </summary>
    protected void EncryptRC4(byte[] dataIn, int offset, int length, byte[] dataOut)
    {
      length = length + offset;

      byte tmpByte;
      int index1 = 0;
      int index2 = 0;

      for (int i = offset; i < length; i++)
      {
        index1 = index1 + 1 & 255;
        index2 = (this.stateRC4[index1] + index2) & 255;

        //swap bytes
        tmpByte = stateRC4[index1];
        this.stateRC4[index1] = this.stateRC4[index2];
        this.stateRC4[index2] = tmpByte;

        // The output byte goes to position i minus offset, so dataOut is always filled from index
        // 0.
        dataOut[i - offset] = (byte)(dataIn[i] ^ this.stateRC4[this.stateRC4[index1] + this.stateRC4[index2] & 255]);
      }
    }

    /// <summary>
    /// Returns whether the configured password, or the bytes recovered by OwnerAuthorization,
    /// reproduce the file's /U value.
    /// </summary>
    internal bool EncryptionAuthorization(byte[] userValue, byte[] ownerValue)
    {
      bool success = true;

      if (this.keySize == 256)
      {
        // For 256-bit keys, /U holds 32 hash bytes, then an 8-byte validation salt at offset 32
        // and an 8-byte key salt at offset 40; the reading path therefore requires 48 bytes.
        byte[] validationSalt = new byte[8];
        byte[] keySalt = new byte[8];

        Array.Copy(userValue, 32, validationSalt, 0, 8);
        Array.Copy(userValue, 40, keySalt, 0, 8);

        // A null password is treated as empty. The prepared string is UTF-8 encoded and cut to 127
        // bytes, so the hash input is at most 135 bytes.
        string saslString = this.userPassword ?? String.Empty;
        string saslPreparedString = SaslPrep.Prepare(saslString);
        byte[] passwordBytes = Encoding.UTF8.GetBytes(saslPreparedString);

        const int maxPasswordBytesCount = 127;

        int bytesToCopy = passwordBytes.Length > maxPasswordBytesCount ? maxPasswordBytesCount : passwordBytes.Length;

        byte[] inputBytes = new byte[bytesToCopy + 8];

        Array.Copy(passwordBytes, 0, inputBytes, 0, bytesToCopy);
        Array.Copy(validationSalt, 0, inputBytes, bytesToCopy, 8);

        SHA256 sha256 = new SHA256();
        byte[] hash1 = sha256.ComputeHash(inputBytes);

        // Revision 6 replaces the SHA-256 result with the iterated hash, fed the same truncated
        // password.
        if (this.revision == 6)
        {
          if (bytesToCopy < passwordBytes.Length)
          {
            byte[] tmpBytes = new byte[bytesToCopy];

            Buffer.BlockCopy(passwordBytes, 0, tmpBytes, 0, bytesToCopy);

            passwordBytes = tmpBytes;
          }

          hash1 = ComputeStrongHash(passwordBytes, hash1, null);
        }

        for (int i = 0; i < 32; i++)
        {
          if (userValue[i] != hash1[i])
          {
            success = false;
            break;
          }
        }
      }
      else
      {
        // Rebuilds all keys with the file's /O as the owner value, so the user value comes from
        // this password alone and can be compared directly.
        this.InitializeKeys(ownerValue);

        // 16 bytes in the mode whose last 16 user-value bytes are random, otherwise all 32.
        int compareLength = ((this.keySize == 128 || this.revision == 3)) ? 16 : 32;

        for (int i = 0; i < compareLength; i++)
        {
          if (userValue[i] != this.userKey[i])
          {
            success = false;
            break;
          }
        }
      }

      return success;
    }

    /// <summary>
    /// For 256-bit keys, hashes the password, the owner validation salt and the first 48 bytes of
    /// /U, and compares the result with /O. Otherwise it decrypts /O to recover the padded user
    /// password and runs the user check with it.
    /// </summary>
    internal bool OwnerAuthorization(byte[] userValue, byte[] ownerValue)
    {
      if (this.keySize == 256)
      {
        byte[] validationSalt = new byte[8];
        byte[] keySalt = new byte[8];

        Array.Copy(ownerValue, 32, validationSalt, 0, 8);
        Array.Copy(ownerValue, 40, keySalt, 0, 8);

        string saslString = this.ownerPassword ?? String.Empty;
        string saslPreparedString = SaslPrep.Prepare(saslString);
        byte[] passwordBytes = Encoding.UTF8.GetBytes(saslPreparedString);
        const int maxPasswordBytesCount = 127;

        int bytesToCopy = passwordBytes.Length > maxPasswordBytesCount ? maxPasswordBytesCount : passwordBytes.Length;

        byte[] inputBytes = new byte[bytesToCopy + 8 + 48];

        Array.Copy(passwordBytes, 0, inputBytes, 0, bytesToCopy);
        Array.Copy(validationSalt, 0, inputBytes, bytesToCopy, 8);
        // The input length is the password bytes plus 8 plus 48; for example, a 10-byte password
        // gives 10 + 8 + 48 = 66 bytes.
        Array.Copy(userValue, 0, inputBytes, bytesToCopy + 8, 48);

        SHA256 sha256 = new SHA256();
        byte[] hash1 = sha256.ComputeHash(inputBytes);

        //calculate extended hash
        if (this.revision == 6)
        {
          //truncate the user value to 48 bytes
          if (userValue.Length > 48)
          {
            byte[] tmpValue = new byte[48];

            Buffer.BlockCopy(userValue, 0, tmpValue, 0, 48);

            userValue = tmpValue;
          }

          if (bytesToCopy < passwordBytes.Length)
          {
            byte[] tmpBytes = new byte[bytesToCopy];

            Buffer.BlockCopy(passwordBytes, 0, tmpBytes, 0, bytesToCopy);

            passwordBytes = tmpBytes;
          }

          // In the owner case, the iterated hash also mixes the 48-byte user value into every
          // round.
          hash1 = ComputeStrongHash(passwordBytes, hash1, userValue);
        }

        bool success = true;

        for (int i = 0; i < 32; i++)
        {
          if (ownerValue[i] != hash1[i])
          {
            success = false;
            break;
          }
        }

        return success;
      }

      this.md5 = new MD5();
      this.PreparePasswords();

      // Repeats the derivation from ComputeOwnerKey to rebuild the RC4 key from the owner
      // password.
      byte[] tempBytes = this.md5.ComputeHash(this.paddedOwnerPassword);

      if (this.keySize == 128 || this.revision == 3)
      {
        for (int i = 0; i < 50; i++)
        {
          tempBytes = this.md5.ComputeHash(tempBytes);
        }
      }

      // Here the key length follows keySize/8 for sizes between 40 and 128; for example, keySize
      // 96 gives 12 bytes.
      byte[] rc4Key = new byte[this.keySize == 128 ? 16 : (this.keySize > 40 && this.keySize < 128 ? this.keySize / 8 : 5)];
      Array.Copy(tempBytes, 0, rc4Key, 0, rc4Key.Length);

      byte[] decryptedUserPasswordBytes = new byte[32];

      // RC4 decryption is the same operation as encryption, so a single pass undoes the
      // single-pass case.
      if (this.keySize == 40 && this.revision != 3)
      {
        SetupRC4(rc4Key, 0, rc4Key.Length);
        this.EncryptRC4(ownerValue, 0, decryptedUserPasswordBytes.Length, decryptedUserPasswordBytes);
      }
      else
      {
        Array.Copy(ownerValue, 0, decryptedUserPasswordBytes, 0, decryptedUserPasswordBytes.Length);

        // Undoes the 20 passes in reverse order: i runs from 19 down to 0, and XOR with 0 leaves
        // the base key for the final pass.
        for (int i = 19; i >= 0; i--)
        {
          for (int j = 0; j < rc4Key.Length; j++)
          {
            rc4Key[j] = (byte)(tempBytes[j] ^ i);
          }

          SetupRC4(rc4Key, 0, rc4Key.Length);
          this.EncryptRC4(decryptedUserPasswordBytes, 0, decryptedUserPasswordBytes.Length, decryptedUserPasswordBytes);
        }
      }

      // The 32 recovered bytes replace the user password bytes, so PreparePasswords copies them
      // whole with no pad; the UserPassword string itself is not changed.
      this.userPasswordBytes = decryptedUserPasswordBytes;

      return this.EncryptionAuthorization(userValue, ownerValue);
    }

    /// <summary>
    /// Each round repeats the password, the current hash and the optional user value 64 times. It
    /// AES-encrypts that buffer with a key and IV taken from the current hash, then picks the next
    /// hash function from the encrypted bytes.
    /// </summary>
    protected byte[] ComputeStrongHash(byte[] password, byte[] k, byte[] u)
    {
      //set hash algorithms

      HashFunction[] hashAlgoritms = new HashFunction[3];

      hashAlgoritms[0] = new SHA256();
      hashAlgoritms[1] = new SHA512(384);
      hashAlgoritms[2] = new SHA512(512);

      // The buffers fit the largest repeated input: 64 × (127 + 64 + 48) = 15,296 bytes, well
      // within 65,536.
      byte[] k1 = new byte[65536];
      byte[] k1key = new byte[16];
      byte[] k1iv = new byte[16];

      int k1Length = 0;

      // Starts at 1 so that index k1LengthSave − 1 is valid; the || only reads e once 64 rounds
      // have passed.
      int k1LengthSave = 1;

      byte[] e = new byte[65536];

      // Runs at least 64 rounds, then continues while the last encrypted byte exceeds round − 32;
      // for example, at round 64 it stops unless that byte is above 32.
      for (int round = 0; round < 64 || (round - 32 < e[k1LengthSave - 1]); round++)
      {
        k1Length = 0;

        for (int i = 0; i < 64; i++)
        {
          Buffer.BlockCopy(password, 0, k1, k1Length, password.Length);
          k1Length += password.Length;
          Buffer.BlockCopy(k, 0, k1, k1Length, k.Length);
          k1Length += k.Length;

          if (u != null)
          {
            Buffer.BlockCopy(u, 0, k1, k1Length, u.Length);
            k1Length += u.Length;
          }
        }

        // The length is 64 times the piece length, so it is always a multiple of 16 and the block
        // loop covers it exactly.
        k1LengthSave = k1Length;

        // The key and IV are the first and second 16 bytes of the current hash, so k must hold at
        // least 32 bytes; SHA-256 output meets this.
        Buffer.BlockCopy(k, 0, k1key, 0, 16);
        Buffer.BlockCopy(k, 16, k1iv, 0, 16);

        AES128 aes = new AES128();

        aes.Init(true, k1iv, k1key);

        k1Length = 0;

        for (; k1Length < k1LengthSave; k1Length += 16)
        {
          aes.ProcessBlock(k1, k1Length, e, k1Length);
        }

        int sum = 0;

        // Example: if the first 16 encrypted bytes sum to 1000, then 1000 % 3 = 1 selects
        // SHA512(384); a remainder of 0 selects SHA-256 and 2 selects SHA512(512).
        for (int f = 0; f < 16; f++)
        {
          sum = sum + e[f];
        }

        sum = sum % 3;

        k = hashAlgoritms[sum].ComputeHash(e, 0, k1LengthSave);
      }

      // Longer digests are cut to 32 bytes so the result matches the 32-byte hash stored in /U or
      // /O.
      if (k.Length > 32)
      {
        byte[] tmpHash = new byte[32];

        Buffer.BlockCopy(k, 0, tmpHash, 0, 32);

        k = tmpHash;
      }

      return k;
    }

    /// <summary>
    /// Returns the input array itself, with no byte changed.
    /// </summary>
    internal override byte[] EncryptBytes(byte[] data, int objectID, int generationID)
    {
      return data;
    }

    internal override byte[] DecryptBytes(byte[] data, int objectID, int generationID)
    {
      return data;
    }

    /// <summary>
    /// Call this after Initialize so that /O and /U hold computed values.
    /// </summary>
    internal override PdfCosDictionaryContainer GetEncryptionDictionary()
    {
      PdfCosDictionaryContainer encryptionDictionary = new PdfCosDictionaryContainer();

      encryptionDictionary[PdfNames.Filter] = PdfNames.Standard;
      encryptionDictionary[PdfNames.Length] = new PdfCosNumber(this.keySize);
      encryptionDictionary[PdfNames.O] = new PdfCosString(this.ownerKey);
      encryptionDictionary[PdfNames.U] = new PdfCosString(this.userKey);
      // The cast keeps the low 32 bits, so permission values above int.MaxValue are written as
      // negative numbers.
      encryptionDictionary[PdfNames.P] = new PdfCosNumber((int)this.Permission);

      return encryptionDictionary;
    }

    /// <summary>
    /// Returns a mock when there is no encryption dictionary. Otherwise the same password is tried
    /// as the user password, then as the owner password, and PdfInvalidPasswordException is thrown
    /// if both fail.
    /// </summary>
    internal static PdfSecurityHandler Initialize(PdfCosDictionaryContainer encryptionDictionaryContainer, byte[] fileUniqueId, string password)
    {
      if (encryptionDictionaryContainer == null)
      {
        return new PdfSecurityHandlerMock();
      }

      byte[] userValue;
      byte[] ownerValue;
      byte[] userKeyEnhanced;
      byte[] ownerKeyEnhanced;
      byte[] perms;

      PdfStandardSecurityHandler securityHandler = InitailzeStandardSecurityHandler(encryptionDictionaryContainer, fileUniqueId, password, 
                                                                                    out userValue, out ownerValue, out userKeyEnhanced, out ownerKeyEnhanced, out perms);

      bool success = securityHandler.EncryptionAuthorization(userValue, ownerValue);

      if (success == false)
      {
        bool ownerSuccess = securityHandler.OwnerAuthorization(userValue, ownerValue);

        if (ownerSuccess == false)
        {
          throw new PdfInvalidPasswordException("Can not decrypt pdf file. Invalid password.");
        }
      }

      // 256-bit handlers must be AES handlers; they also receive whether the user check succeeded,
      // plus /UE, /OE and /Perms.
      if (securityHandler.KeySize == 256)
      {
        PdfAesSecurityHandler aesSecurityHandler = securityHandler as PdfAesSecurityHandler;

        if (aesSecurityHandler == null)
        {
          throw new PdfEncryptionException("Unknown encryption algorithm.");
        }

        aesSecurityHandler.InitializeEnhancedHandler(success, userValue, userKeyEnhanced, ownerValue, ownerKeyEnhanced, perms);
      }

      return securityHandler;
    }

    internal static PdfStandardSecurityHandler InitailzeStandardSecurityHandler(PdfCosDictionaryContainer encryptionDictionaryContainer, byte[] fileUniqueId, string password, out byte[] userValue, out byte[] ownerValue, out byte[] userKeyEnhanced, out byte[] ownerKeyEnhanced, out byte[] perms)
    {
      // Accepted V/R pairs are 1/2, 1/3, 2/2, 2/3, 4/4, 5/5 and 5/6; anything else throws,
      // including missing entries, which read as -1.
      string filter = encryptionDictionaryContainer.GetStringValue("/Filter", "");

      if (filter != "/Standard")
      {
        throw new PdfEncryptionException("Unknown encryption filter.");
      }

      int version = encryptionDictionaryContainer.GetIntValue("/V", -1);
      int revision = encryptionDictionaryContainer.GetIntValue("/R", -1);

      if (version != 1 || revision != 2)
      {
        if (version != 1 || revision != 3)
        {
          if (version != 2 || revision != 3)
          {
            if (version != 2 || revision != 2)
            {
              if (version != 5 || revision != 5)
              {
                if (version != 5 || revision != 6)
                {
                  if (version != 4 || revision != 4)
                  {
                    throw new PdfEncryptionException("Unknown encryption algorithm.");
                  }
                }
              }
            }
          }
        }
      }

      // A missing /P or /Length reads as -1.
      long permission = (long)encryptionDictionaryContainer.GetNumberValue("/P", -1d);
      int length = encryptionDictionaryContainer.GetIntValue("/Length", -1);

      userValue = encryptionDictionaryContainer.GetBytesValue("/U", null);

      if (userValue == null)
      {
        throw new PdfEncryptionException("/U key is mising.");
      }

      ownerValue = encryptionDictionaryContainer.GetBytesValue("/O", null);

      if (ownerValue == null)
      {
        throw new PdfEncryptionException("/O key is mising.");
      }

      // /UE, /OE and /Perms are optional here and stay null when absent.
      userKeyEnhanced = encryptionDictionaryContainer.GetBytesValue("/UE", null);
      ownerKeyEnhanced = encryptionDictionaryContainer.GetBytesValue("/OE", null);

      perms = encryptionDictionaryContainer.GetBytesValue("/Perms", null);

      PdfStandardSecurityHandler securityHandler = null;

      // For V4 and V5, /StmF names an entry in /CF whose /CFM picks the handler: AESV2 or AESV3
      // gives AES, and any other method gives RC4. A missing /CF or named filter throws.
      if (version == 4 && revision == 4 || version == 5 && revision == 6 || version == 5 && revision == 5)
      {
        string streamFilter = encryptionDictionaryContainer.GetStringValue("/StmF", "");
        PdfCosDictionary cryptFilters = encryptionDictionaryContainer[PdfNames.CF] as PdfCosDictionary;

        if (cryptFilters != null)
        {
          PdfCosDictionary objectCryptFilter = cryptFilters[streamFilter] as PdfCosDictionary;

          if (objectCryptFilter != null)
          {
            string cryptFilterMethod = objectCryptFilter.GetStringValue("/CFM", "");

            if (cryptFilterMethod == "/AESV2" || cryptFilterMethod == "/AESV3")
            {
              securityHandler = new PdfAesSecurityHandler();

              if (revision == 6)
              {
                (securityHandler as PdfAesSecurityHandler).UseEnhancedPasswordValidation = true;
              }
            }
            else
            {
              securityHandler = new PdfRc4SecurityHandler();
            }
          }
        }

        if (securityHandler == null)
        {
          throw new PdfEncryptionException("Unknown encryption filter.");
        }

        // Defaults to true when the entry is absent.
        securityHandler.EncryptMetadata = encryptionDictionaryContainer.GetBoolValue("/EncryptMetadata", true);
      }
      else
      {
        securityHandler = new PdfRc4SecurityHandler();
      }

      securityHandler.Permission = permission;
      securityHandler.Revision = revision;
      // The single supplied password is set as both user and owner password, so either
      // authorization path can try it.
      securityHandler.UserPassword = password;
      securityHandler.OwnerPassword = password;
      securityHandler.DocumentID = fileUniqueId;

      // V1 always gets 40, V2 lengths between 40 and 128 are stored as read, and anything else
      // takes /Length, with 128 when V4 has no /Length. Example: V2 with /Length 128 takes the
      // last branch and gets 128.
      if (version == 1)
      {
        securityHandler.KeySize = 40;
      }
      else if (version == 2 && length > 40 && length < 128)
      {
        // The RC4 setter takes only the 40 and 128 bits it writes, so a read length is stored as given.
        securityHandler.keySize = length;
      }
      else
      {
        securityHandler.KeySize = (version == 4 && length == -1) ? 128 : length;
      }

      // 256-bit files need 48-byte /U and /O values for the hash and salts; other files need 32
      // bytes for the RC4 values.
      int requiredKeyValueLength = securityHandler.KeySize == 256 ? 48 : 32;

      if (userValue.Length < requiredKeyValueLength)
      {
        throw new PdfEncryptionException("/U key has invalid length.");
      }

      if (ownerValue.Length < requiredKeyValueLength)
      {
        throw new PdfEncryptionException("/O key has invalid length.");
      }

      return securityHandler;
    }
  }
}
