/*
 * Encrypts and decrypts PDF strings and streams with AES in CBC mode. With 128-bit keys each
 * object gets its own key from the base class's GetObjectEncryptionKey; with 256-bit keys one
 * 32-byte file key is used for every object. For writing 256-bit files, ResetEncryptionKey draws a
 * random file key and then fills userKey, ue, ownerKey, oe and perms, which
 * BuildEncryptionDictionary later writes out. For reading, InitializeEnhancedHandler recovers the
 * file key from the stored wrapped key. Streamed encryption is a sequence of calls: Encrypt, then
 * any number of chunked EncryptData calls, then FinishEncryption, all sharing streamCipher.
 */
using System;
using Mivoza.Pdf.Pcl;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Core.Security
{
    /// <summary>
    /// Provides support for encryption/decryption using the standard security handler and AES encryption.
    /// </summary>
    public class PdfAesSecurityHandler : PdfStandardSecurityHandler
    {
        /// <summary>
        /// Extra bytes mixed into the per-object key for 128-bit keys. All four AES encrypt and
        /// decrypt paths pass the same array, so both directions derive the same key.
        /// </summary>
        private byte[] aesSalt = new byte[] { 0x73, 0x41, 0x6C, 0x54 };
        /// <summary>
        /// Replaced with a new instance whenever the file key is set or reset.
        /// </summary>
        private IvGenerator ivGenerator = new IvGenerator();
        /// <summary>
        /// The 32-byte file key used directly in 256-bit mode. It stays null until
        /// SetEncryptionKey, a 256-bit ResetEncryptionKey or InitializeEnhancedHandler assigns it.
        /// </summary>
        private byte[] encryptionKey;
        private bool useEnhancedPasswordValidation;

        /// <summary>
        /// Wrapped file key under the owner password (32 bytes). Together with ue and perms it is
        /// set only on the 256-bit reset path, so BuildEncryptionDictionary leaves out all three
        /// entries for 128-bit keys.
        /// </summary>
        private byte[] oe;
        private byte[] ue;
        private byte[] perms;

        /// <summary>
        /// Shared by EvaluateUserKey and EvaluateOwnerKey. Each of them calls Init with its own
        /// hash-derived key before use.
        /// </summary>
        private AesBlockCipher algorithm;
        /// <summary>
        /// Holds the cipher between Encrypt and the chunked EncryptData and FinishEncryption calls.
        /// Until the next Encrypt, it still belongs to the previous object.
        /// </summary>
        private AesCbcCipher streamCipher;

        /// <summary>
        /// Initializes new instance of the security handler class.
        /// </summary>
        public PdfAesSecurityHandler()
        {
            // Assigned through the validating setter, so a new handler starts at 128 bits.
            this.KeySize = 128;
            this.algorithm = new AesBlockCipher();
        }

        /// <summary>
        /// Gets or sets value that specifies key size that is used for the encryption. Valid values are 128 and 256.
        /// </summary>
        public override int KeySize
        {
            get
            {
                return base.KeySize;
            }
            set
            {
                switch (value)
                {
                    case 128:
                    case 256:
                        base.KeySize = value;
                        break;

                    default:
                        // Any value other than 128 or 256 throws, and the stored key size keeps
                        // its previous value.
                        throw new ArgumentOutOfRangeException("KeySize", "Valid values for KeySize property are 128 and 256.");
                }
            }
        }

        /// <summary>
        /// Gets or sets value that determines whether additional extra password complexity validation should be used for AES256 encryption.
        /// </summary>
        public bool UseEnhancedPasswordValidation
        {
            get
            {
                return this.useEnhancedPasswordValidation;
            }
            set
            {
                this.useEnhancedPasswordValidation = value;
            }
        }

        /// <summary>
        /// Sets the file encryption key.
        /// </summary>
        /// <param name="encryptionKey">Value of the encryption key.</param>
        internal void SetEncryptionKey(byte[] encryptionKey)
        {
            // The caller's array is stored by reference, not copied.
            this.encryptionKey = encryptionKey;
            this.ivGenerator = new IvGenerator();
        }

        internal override void ResetEncryptionKey(byte[] encryptionKey)
        {
            // For 128-bit keys the base class derives the keys, and ue, oe and perms are left
            // untouched.
            if (this.KeySize == 128)
            {
                base.ResetEncryptionKey(encryptionKey);
                return;
            }

            this.ivGenerator = new IvGenerator();
            this.encryptionKey = new byte[32];
            FillRandomBytes(this.encryptionKey);

            // This order is required. EvaluateOwnerKey puts userKey into its hash input, so it
            // needs the value that EvaluateUserKey writes there first.
            EvaluateUserKey(this.encryptionKey);
            EvaluateOwnerKey(this.encryptionKey);
            EvaluateAuthenticatedEncryptionKey(this.encryptionKey);
        }

        /// <summary>
        /// Fills the buffer from the system cryptographic random number generator.
        /// </summary>
        private static void FillRandomBytes(byte[] buffer)
        {
            System.Security.Cryptography.RandomNumberGenerator.Create().GetBytes(buffer);
        }

        /// <summary>
        /// Builds the 48-byte user value and the 32-byte ue. Layout: bytes 0–31 are the password
        /// hash, 32–39 the validation salt (salt[0..7]) and 40–47 the key salt (salt[8..15]). A
        /// second hash over the password plus the key salt becomes the AES key that encrypts the
        /// file key into ue.
        /// </summary>
        private void EvaluateUserKey(byte[] encryptionKey)
        {
            string password = SaslPrep.Process(this.UserPassword == null ? "" : this.UserPassword);
            byte[] pwd = System.Text.Encoding.UTF8.GetBytes(password);

            // UTF-8 bytes are capped at 127. For example, a 200-byte password keeps only its first
            // 127 bytes, both here and in InitializeEnhancedHandler, so the two sides hash the
            // same input.
            int pwdLength = pwd.Length > 127 ? 127 : pwd.Length;
            if (pwdLength < pwd.Length)
            {
                byte[] temp = new byte[pwdLength];
                Buffer.BlockCopy(pwd, 0, temp, 0, pwdLength);
                pwd = temp;
            }
            byte[] salt = new byte[16];
            FillRandomBytes(salt);

            // Hash input is the password followed by the first 8 salt bytes. For example, a 5-byte
            // password gives a 13-byte input.
            byte[] tempSalt = new byte[pwdLength + 8];
            System.Array.Copy(pwd, 0, tempSalt, 0, pwdLength);
            System.Array.Copy(salt, 0, tempSalt, pwdLength, 8);

            Sha256 hash = new Sha256();

            byte[] k = hash.ComputeHash(tempSalt);

            // Set this flag and revision 6 (see BuildEncryptionDictionary) together, because
            // InitializeEnhancedHandler applies the strong hash only when Revision is 6.
            if (this.useEnhancedPasswordValidation)
            {
                // The user variant passes null as the third argument, where the owner variant
                // passes userKey.
                k = ComputeStrongHash(pwd, k, null);
            }

            this.userKey = new byte[48];
            // The offsets assume k is 32 bytes, as a SHA-256 digest is, so the 48 bytes split into
            // 32 of hash and 16 of salt.
            System.Array.Copy(k, 0, this.userKey, 0, k.Length);
            System.Array.Copy(salt, 0, this.userKey, k.Length, salt.Length);

            // This second hash uses salt bytes 8–15, the key salt, rather than 0–7.
            // InitializeEnhancedHandler reads the same bytes back from offset 40 of the stored
            // value.
            tempSalt = new byte[pwdLength + 8];
            System.Array.Copy(pwd, 0, tempSalt, 0, pwdLength);
            System.Array.Copy(salt, 8, tempSalt, pwdLength, 8);

            k = hash.ComputeHash(tempSalt);

            if (this.useEnhancedPasswordValidation)
            {
                k = ComputeStrongHash(pwd, k, null);
            }

            byte[] tempKey = new byte[16];

            // The hash k is the AES key for wrapping the file key.
            this.algorithm.Init(true, tempKey, k);

            this.ue = new byte[32];
            // The 32-byte file key is encrypted as two 16-byte blocks, which
            // InitializeEnhancedHandler decrypts the same way.
            this.algorithm.ProcessBlock(encryptionKey, 0, this.ue, 0);
            this.algorithm.ProcessBlock(encryptionKey, 16, this.ue, 16);
        }

        /// <summary>
        /// Mirrors EvaluateUserKey, except that every hash input also appends the full 48-byte
        /// userKey. If EvaluateUserKey has not run yet, the userKey.Length access throws.
        /// </summary>
        private void EvaluateOwnerKey(byte[] encryptionKey)
        {
            string password = SaslPrep.Process(this.OwnerPassword == null ? "" : this.OwnerPassword);
            byte[] pwd = System.Text.Encoding.UTF8.GetBytes(password);

            int pwdLength = pwd.Length > 127 ? 127 : pwd.Length;
            if (pwdLength < pwd.Length)
            {
                byte[] temp = new byte[pwdLength];
                Buffer.BlockCopy(pwd, 0, temp, 0, pwdLength);
                pwd = temp;
            }

            byte[] salt = new byte[16];
            FillRandomBytes(salt);

            // For example, a 5-byte password gives an input of 5 + 8 + 48 = 61 bytes.
            byte[] tempSalt = new byte[pwdLength + 8 + this.userKey.Length];
            System.Array.Copy(pwd, 0, tempSalt, 0, pwdLength);
            System.Array.Copy(salt, 0, tempSalt, pwdLength, 8);
            System.Array.Copy(this.userKey, 0, tempSalt, pwdLength + 8, this.userKey.Length);

            Sha256 hash = new Sha256();

            byte[] k = hash.ComputeHash(tempSalt);

            if (this.useEnhancedPasswordValidation)
            {
                // Unlike the user variant, the owner variant passes userKey to the strong hash.
                k = ComputeStrongHash(pwd, k, this.userKey);
            }

            this.ownerKey = new byte[48];
            System.Array.Copy(k, 0, this.ownerKey, 0, k.Length);
            System.Array.Copy(salt, 0, this.ownerKey, k.Length, salt.Length);

            tempSalt = new byte[pwdLength + 8 + this.userKey.Length];
            System.Array.Copy(pwd, 0, tempSalt, 0, pwdLength);
            System.Array.Copy(salt, 8, tempSalt, pwdLength, 8);
            System.Array.Copy(this.userKey, 0, tempSalt, pwdLength + 8, this.userKey.Length);

            k = hash.ComputeHash(tempSalt);

            if (this.useEnhancedPasswordValidation)
            {
                k = ComputeStrongHash(pwd, k, this.userKey);
            }

            byte[] tempKey = new byte[16];

            this.algorithm.Init(true, tempKey, k);

            this.oe = new byte[32];
            this.algorithm.ProcessBlock(encryptionKey, 0, this.oe, 0);
            this.algorithm.ProcessBlock(encryptionKey, 16, this.oe, 16);
        }

        /// <summary>
        /// Builds a 16-byte block: bytes 0–7 hold the permissions, byte 8 depends on
        /// EncryptMetadata, bytes 9–11 are fixed, and bytes 12–15 are random. The block is
        /// encrypted as a single block with the file key into perms.
        /// </summary>
        private void EvaluateAuthenticatedEncryptionKey(byte[] encryptionKey)
        {
            byte[] tempPerms = new byte[16];

            //permissions
            long permissions = (long)this.Permission;
            for (int i = 0; i < 8; i++)
            {
                // Least significant byte first. For example, permissions 0x0F04 give byte 0 =
                // 0x04, byte 1 = 0x0F and bytes 2–7 = 0.
                tempPerms[i] = (byte)((permissions >> (8 * i)) & 0xFF);
            }

            tempPerms[8] = this.EncryptMetadata == true ? (byte)0x54 : (byte)0x46;
            tempPerms[9] = (byte)0x61;
            tempPerms[10] = (byte)0x64;
            tempPerms[11] = (byte)0x62;

            // 16 − 12 gives 4 random filler bytes.
            byte[] extra = new byte[tempPerms.Length - 12];
            FillRandomBytes(extra);
            //set random extra bytes
            for (int i = 12; i < tempPerms.Length; i++)
            {
                tempPerms[i] = extra[i - 12];
            }

            this.perms = new byte[16];

            AesEcbCipher cipher = new AesEcbCipher();
            cipher.Init(true, encryptionKey);
            cipher.ProcessBlock(tempPerms, 0, this.perms, 0);
        }

        /// <summary>
        /// The 16-byte seed is built from memory use and time values and passed through
        /// ivGenerator.
        /// </summary>
        internal override byte[] EncryptData(byte[] data, int objectNumber, int generationNumber)
        {
            // Each byte takes the value shifted by 7 down to 0 bits, so neighbouring bytes share
            // seven of their eight bits.
            long tickCount = GC.GetTotalMemory(false);
            long cycleCount = DateTime.Now.Ticks + Environment.TickCount;

            byte[] tempKey = new byte[16];
            tempKey[0] = (byte)((tickCount >> 7) & 0xFF);
            tempKey[1] = (byte)((tickCount >> 6) & 0xFF);
            tempKey[2] = (byte)((tickCount >> 5) & 0xFF);
            tempKey[3] = (byte)((tickCount >> 4) & 0xFF);
            tempKey[4] = (byte)((tickCount >> 3) & 0xFF);
            tempKey[5] = (byte)((tickCount >> 2) & 0xFF);
            tempKey[6] = (byte)((tickCount >> 1) & 0xFF);
            tempKey[7] = (byte)((tickCount) & 0xFF);
            tempKey[8] = (byte)((cycleCount >> 7) & 0xFF);
            tempKey[9] = (byte)((cycleCount >> 6) & 0xFF);
            tempKey[10] = (byte)((cycleCount >> 5) & 0xFF);
            tempKey[11] = (byte)((cycleCount >> 4) & 0xFF);
            tempKey[12] = (byte)((cycleCount >> 3) & 0xFF);
            tempKey[13] = (byte)((cycleCount >> 2) & 0xFF);
            tempKey[14] = (byte)((cycleCount >> 1) & 0xFF);
            tempKey[15] = (byte)((cycleCount) & 0xFF);

            tempKey = this.ivGenerator.Generate(tempKey);

            // For 128-bit keys this derives a key per object and generation. For 256-bit keys it
            // uses the file key unchanged.
            byte[] k = this.KeySize == 128 ? GetObjectEncryptionKey(objectNumber, generationNumber, this.aesSalt) : this.encryptionKey;
            AesCbcCipher cipher = new AesCbcCipher(true, k, tempKey);
            // DecryptData reads the IV back from the first 16 bytes of its input, so the output of
            // this method and the input of DecryptData must use the same layout.
            byte[] result = cipher.Process(data);

            return result;
        }

        internal override byte[] DecryptData(byte[] data, int objectNumber, int generationNumber)
        {
            byte[] result = null;

            // Input of 16 bytes or fewer (the IV alone, or less) is not decrypted and returns
            // null.
            if (data.Length > 16)
            {
                byte[] tempKey = new byte[16];
                // The first 16 bytes are the IV; the remaining bytes are the ciphertext.
                System.Array.Copy(data, 0, tempKey, 0, tempKey.Length);

                byte[] tempData = new byte[data.Length - tempKey.Length];
                System.Array.Copy(data, tempKey.Length, tempData, 0, tempData.Length);

                byte[] k = this.KeySize == 128 ? GetObjectEncryptionKey(objectNumber, generationNumber, this.aesSalt) : this.encryptionKey;
                AesCbcCipher cipher = new AesCbcCipher(false, k, tempKey);

                // Any exception from Process is swallowed and result stays null, so callers get
                // null instead of an exception.
                try
                {
                    result = cipher.Process(tempData);
                }
                catch
                {
                }
            }

            return result;
        }

        /// <summary>
        /// Builds the IV and key the same way as the byte-array EncryptData, but keeps the cipher
        /// in streamCipher for later chunks. Call it once per object before the chunked EncryptData
        /// calls and FinishEncryption.
        /// </summary>
        internal override void Encrypt(int objectNumber, int generationNumber)
        {
            long tickCount = GC.GetTotalMemory(false);
            long cycleCount = DateTime.Now.Ticks + Environment.TickCount;

            byte[] tempKey = new byte[16];
            tempKey[0] = (byte)((tickCount >> 7) & 0xFF);
            tempKey[1] = (byte)((tickCount >> 6) & 0xFF);
            tempKey[2] = (byte)((tickCount >> 5) & 0xFF);
            tempKey[3] = (byte)((tickCount >> 4) & 0xFF);
            tempKey[4] = (byte)((tickCount >> 3) & 0xFF);
            tempKey[5] = (byte)((tickCount >> 2) & 0xFF);
            tempKey[6] = (byte)((tickCount >> 1) & 0xFF);
            tempKey[7] = (byte)((tickCount) & 0xFF);
            tempKey[8] = (byte)((cycleCount >> 7) & 0xFF);
            tempKey[9] = (byte)((cycleCount >> 6) & 0xFF);
            tempKey[10] = (byte)((cycleCount >> 5) & 0xFF);
            tempKey[11] = (byte)((cycleCount >> 4) & 0xFF);
            tempKey[12] = (byte)((cycleCount >> 3) & 0xFF);
            tempKey[13] = (byte)((cycleCount >> 2) & 0xFF);
            tempKey[14] = (byte)((cycleCount >> 1) & 0xFF);
            tempKey[15] = (byte)((cycleCount) & 0xFF);

            tempKey = this.ivGenerator.Generate(tempKey);

            byte[] k = this.KeySize == 128 ? GetObjectEncryptionKey(objectNumber, generationNumber, this.aesSalt) : this.encryptionKey;
            this.streamCipher = new AesCbcCipher(true, k, tempKey);
        }

        internal override void EncryptData(byte[] data, int offset, int length, System.IO.Stream output)
        {
            // Update may hold back bytes until it has a full block; a null result writes nothing.
            byte[] result = this.streamCipher.Update(data, offset, length);
            if (result != null)
            {
                output.Write(result, 0, result.Length);
            }
        }

        internal override void FinishEncryption(System.IO.Stream output)
        {
            // Finish writes whatever Update still holds, so without this call the tail of the
            // object is lost.
            byte[] result = this.streamCipher.Finish();
            if (result != null)
            {
                output.Write(result, 0, result.Length);
            }
        }

        /// <summary>
        /// Encrypts a whole stream in one call with a local cipher, leaving streamCipher unchanged.
        /// IV and key are chosen as in EncryptData.
        /// </summary>
        internal override void EncryptTransform(System.IO.Stream source, System.IO.Stream destination, int objectNumber, int generationNumber)
        {
            long tickCount = GC.GetTotalMemory(false);
            long cycleCount = DateTime.Now.Ticks + Environment.TickCount;

            byte[] tempKey = new byte[16];
            tempKey[0] = (byte)((tickCount >> 7) & 0xFF);
            tempKey[1] = (byte)((tickCount >> 6) & 0xFF);
            tempKey[2] = (byte)((tickCount >> 5) & 0xFF);
            tempKey[3] = (byte)((tickCount >> 4) & 0xFF);
            tempKey[4] = (byte)((tickCount >> 3) & 0xFF);
            tempKey[5] = (byte)((tickCount >> 2) & 0xFF);
            tempKey[6] = (byte)((tickCount >> 1) & 0xFF);
            tempKey[7] = (byte)((tickCount) & 0xFF);
            tempKey[8] = (byte)((cycleCount >> 7) & 0xFF);
            tempKey[9] = (byte)((cycleCount >> 6) & 0xFF);
            tempKey[10] = (byte)((cycleCount >> 5) & 0xFF);
            tempKey[11] = (byte)((cycleCount >> 4) & 0xFF);
            tempKey[12] = (byte)((cycleCount >> 3) & 0xFF);
            tempKey[13] = (byte)((cycleCount >> 2) & 0xFF);
            tempKey[14] = (byte)((cycleCount >> 1) & 0xFF);
            tempKey[15] = (byte)((cycleCount) & 0xFF);

            tempKey = this.ivGenerator.Generate(tempKey);

            byte[] k = this.KeySize == 128 ? GetObjectEncryptionKey(objectNumber, generationNumber, this.aesSalt) : this.encryptionKey;
            AesCbcCipher alg = new AesCbcCipher(true, k, tempKey);

            // Input is read in chunks of 1024 bytes.
            byte[] inputBuffer = new byte[1024];
            int count = 0;
            byte[] outputBuffer;

            // The loop runs until a read returns 0, so a source that returns short reads before
            // its end is still read whole.
            do
            {
                count = source.Read(inputBuffer, 0, inputBuffer.Length);
                if (count > 0)
                {
                    outputBuffer = alg.Update(inputBuffer, 0, count);
                    if (outputBuffer != null)
                    {
                        destination.Write(outputBuffer, 0, outputBuffer.Length);
                    }
                }
            }
            while (count > 0);

            outputBuffer = alg.Finish();
            if (outputBuffer != null)
            {
                destination.Write(outputBuffer, 0, outputBuffer.Length);
            }
        }

        internal override System.IO.Stream EncryptData(System.IO.Stream data, int objectNumber, int generationNumber)
        {
            PdfBlockStream result = new PdfBlockStream();
            // The result stream is filled through EncryptTransform, so the same IV and key rules
            // apply.
            EncryptTransform(data, result, objectNumber, generationNumber);
            return result;
        }

        /// <summary>
        /// Streamed counterpart of the byte-array DecryptData. It needs a stream that supports
        /// Length and Position, rewinds it to 0, and takes the first 16 bytes as the IV. Input of
        /// 16 bytes or fewer returns null.
        /// </summary>
        internal override System.IO.Stream DecryptData(System.IO.Stream data, int objectNumber, int generationNumber)
        {
            PdfBlockStream result = null;

            if (data.Length > 16)
            {
                data.Position = 0;

                byte[] tempKey = new byte[16];
                data.Read(tempKey, 0, tempKey.Length);

                byte[] k = this.KeySize == 128 ? GetObjectEncryptionKey(objectNumber, generationNumber, this.aesSalt) : this.encryptionKey;
                result = new PdfBlockStream();
                AesCbcCipher alg = new AesCbcCipher(false, k, tempKey);

                byte[] inputBuffer = new byte[1024];
                int count = 0;
                byte[] outputBuffer;

                do
                {
                    count = data.Read(inputBuffer, 0, inputBuffer.Length);
                    if (count > 0)
                    {
                        outputBuffer = alg.Update(inputBuffer, 0, count);
                        if (outputBuffer != null)
                        {
                            result.Write(outputBuffer, 0, outputBuffer.Length);
                        }
                    }
                }
                while (count > 0);

                outputBuffer = alg.Finish();
                if (outputBuffer != null)
                {
                    result.Write(outputBuffer, 0, outputBuffer.Length);
                }
            }

            return result;
        }

        /// <summary>
        /// Reading-side counterpart of EvaluateUserKey and EvaluateOwnerKey. It rebuilds the
        /// password hash from the stored key salt and decrypts the wrapped key into encryptionKey.
        /// userValidation chooses between the user password with userEncryptedKey and the owner
        /// password with ownerEncryptedKey.
        /// </summary>
        internal void InitializeEnhancedHandler(bool userValidation, byte[] userValue, byte[] userEncryptedKey, byte[] ownerValue, byte[] ownerEncryptedKey, byte[] encryptedPerms)
        {
            byte[] tempKey = new byte[8];
            byte[] decryptedPerms = new byte[16];
            byte[] k = null;
            byte[] encryptedKey = null;

            string str = (userValidation) ? this.UserPassword : this.OwnerPassword;
            if (str == null) str = "";
            string password = SaslPrep.Process(str);
            byte[] pd = System.Text.Encoding.UTF8.GetBytes(password);

            int pwdLength = pd.Length > 127 ? 127 : pd.Length;

            // Only the first 48 bytes of the user value are used, matching the length
            // EvaluateUserKey writes.
            if (userValue.Length > 48)
            {
                byte[] temp0 = new byte[48];
                Buffer.BlockCopy(userValue, 0, temp0, 0, 48);
                userValue = temp0;
            }

            if (pwdLength < pd.Length)
            {
                byte[] temp = new byte[pwdLength];
                Buffer.BlockCopy(pd, 0, temp, 0, pwdLength);
                pd = temp;
            }

            if (userValidation)
            {
                encryptedKey = userEncryptedKey;
                // Bytes 40–47 hold the key salt that EvaluateUserKey placed after the 32-byte hash
                // and the 8-byte validation salt.
                System.Array.Copy(userValue, 40, tempKey, 0, tempKey.Length);
                k = new byte[pwdLength + 8];
                System.Array.Copy(pd, 0, k, 0, pwdLength);
                System.Array.Copy(tempKey, 0, k, pwdLength, 8);
            }
            else
            {
                encryptedKey = ownerEncryptedKey;
                System.Array.Copy(ownerValue, 40, tempKey, 0, tempKey.Length);
                // The owner input matches EvaluateOwnerKey: password, key salt, then the 48-byte
                // user value.
                k = new byte[pwdLength + 8 + 48];
                System.Array.Copy(pd, 0, k, 0, pwdLength);
                System.Array.Copy(tempKey, 0, k, pwdLength, 8);
                System.Array.Copy(userValue, 0, k, pwdLength + 8, 48);
            }

            Sha256 hash = new Sha256();

            byte[] hashResult = hash.ComputeHash(k);

            // The strong hash is applied only for revision 6. BuildEncryptionDictionary writes
            // revision 6 exactly when useEnhancedPasswordValidation is set, and that flag is what
            // makes the Evaluate methods apply it.
            if (this.Revision == 6)
            {
                if (userValidation)
                {
                    hashResult = ComputeStrongHash(pd, hashResult, null);
                }
                else
                {
                    hashResult = ComputeStrongHash(pd, hashResult, userValue);
                }
            }

            byte[] tempKey2 = new byte[16];

            AesBlockCipher cipher = new AesBlockCipher();

            // Decrypt mode with the same hash-derived key, which reverses the two-block wrap.
            cipher.Init(false, tempKey2, hashResult);
            this.encryptionKey = new byte[32];
            cipher.ProcessBlock(encryptedKey, 0, this.encryptionKey, 0);
            cipher.ProcessBlock(encryptedKey, 16, this.encryptionKey, 16);

            AesEcbCipher alg = new AesEcbCipher();
            alg.Init(false, this.encryptionKey);
            // The perms block is decrypted with the recovered file key.
            alg.ProcessBlock(encryptedPerms, 0, decryptedPerms, 0);
        }

        /// <summary>
        /// Adds the AES entries to the base dictionary. For 256-bit keys it writes V 5, R 6 when
        /// enhanced validation is on (otherwise R 5) and the AESV3 crypt filter method. For 128-bit
        /// keys it writes V 4, R 4 and the AESV2 method.
        /// </summary>
        internal override Core.Cos.PdfCosDictionaryContainer BuildEncryptionDictionary()
        {
            int version, revision;
            string cryptMethod;

            if (this.KeySize == 256)
            {
                version = 5;
                revision = this.useEnhancedPasswordValidation ? 6 : 5;
                cryptMethod = "/AESV3";
            }
            else
            {
                version = 4;
                revision = 4;
                cryptMethod = "/AESV2";
            }

            PdfCosDictionaryContainer dict = base.BuildEncryptionDictionary();

            // These three entries are written only after a 256-bit ResetEncryptionKey.
            if (this.oe != null)
            {
                dict["/OE"] = new PdfCosString(this.oe);
            }

            if (this.ue != null)
            {
                dict["/UE"] = new PdfCosString(this.ue);
            }

            if (this.perms != null)
            {
                dict["/Perms"] = new PdfCosString(this.perms);
            }

            dict["/V"] = new PdfCosNumber(version);
            dict["/R"] = new PdfCosNumber(revision);
            // Streams and strings both use the single crypt filter named StdCF, defined in /CF
            // below.
            dict["/StmF"] = new PdfCosName("/StdCF");
            dict["/StrF"] = new PdfCosName("/StdCF");

            PdfCosDictionary cryptFilter = new PdfCosDictionary();
            cryptFilter["/CFM"] = new PdfCosName(cryptMethod);
            cryptFilter["/AuthEvent"] = new PdfCosName("/DocOpen");
            // The length is written in bits, as 128 or 256.
            cryptFilter["/Length"] = new PdfCosNumber(this.KeySize);

            PdfCosDictionary dictCF = new PdfCosDictionary();
            dictCF["/StdCF"] = cryptFilter;

            dict["/CF"] = dictCF;

            // The entry is written only when false; when it is absent, metadata is encrypted.
            if (this.EncryptMetadata == false)
            {
                dict["/EncryptMetadata"] = new PdfCosBoolean(false);
            }

            return dict;
        }
    }
}
