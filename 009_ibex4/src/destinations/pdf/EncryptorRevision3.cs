/*
 * Sets up 128-bit RC4 encryption with eight separately deniable permissions. The full constructor
 * reads the passwords and deny flags, builds the permission word and pads the user password. It
 * then hashes the current time into a document id and computes the O value, the 16-byte file key
 * and the U value, in that order, since each reads earlier results. The key and O value come from
 * MD5 repeated 50 times and from 20 RC4 passes, each using a key XORed with the pass index.
 * encryptStream mixes the file key with the object number to get a per-object RC4 key and encrypts
 * the data in place.
 */
using ibex4.collections;
using ibex4.destinations.pdf.primitives;
using ibex4.logical;
using ibex4.utils;
using ibex4.utils.helpers;
using System;
using System.Security.Cryptography;
using System.Text;

namespace ibex4.destinations.pdf
{
    class EncryptorRevision3 : EncryptorBase
    {
        public static int KEYLEN_BITS = 128;

        static byte[] padding = {
      (byte)0x28,(byte)0xBF,(byte)0x4E,(byte)0x5E,(byte)0x4E,(byte)0x75,
      (byte)0x8A,0x41,0x64,0x00,0x4E,0x56,
      (byte)0xFF,(byte)0xFA,0x01,0x08,
      0x2E,0x2E,0x00,(byte)0xB6,(byte)0xD0,
      0x68,0x3E,(byte)0x80,0x2F,0x0C,
      (byte)0xA9,(byte)0xFE,0x64,0x53,
      0x69,0x7A
        };

        string _user_password;
        string _owner_password;

        byte[] _user_password_bytes;
        byte[] _owner_password_bytes;

        byte[] _O_value;
        byte[] _U_value;
        /// <summary>
        /// 128 / 8 gives 16 bytes; this length also bounds the rehash and XOR loops below.
        /// </summary>
        byte[] _encryption_key = new byte[KEYLEN_BITS / 8];

        byte[] _document_id;
        byte[] _user_password_padded;


        public uint _P_entry;

        bool _deny_print;
        bool _deny_print_high_resolution;
        bool _deny_modify;
        bool _deny_modify_annotations_and_fields;
        bool _deny_extract;
        bool _deny_extract_for_accessibility;
        bool _deny_assembly;
        bool _deny_fill_form_fields;

        const int ENC_LEN = 32;

        public EncryptorRevision3(DocumentBase doc, ExtendedMap<string, string> attributes)
            : base(3, 2)
        {
            _user_password = attributes.@get("user-password");
            _owner_password = attributes.@get("owner-password");

            if (_user_password == null)
                _user_password = "";
            // A missing owner password becomes empty, and computeOValue then uses the user
            // password in its place.
            if (_owner_password == null)
                _owner_password = "";

            // Only the exact, case-sensitive value "true" denies a right; null or any other value
            // allows it.
            _deny_print = "true".Equals(attributes.@get("deny-print"));
            _deny_print_high_resolution = "true".Equals(attributes.@get("deny-print-high-resolution"));
            _deny_modify = "true".Equals(attributes.@get("deny-modify"));
            _deny_modify_annotations_and_fields = "true".Equals(attributes.@get("deny-modify-annotations"));
            _deny_extract = "true".Equals(attributes.@get("deny-extract"));
            _deny_extract_for_accessibility = "true".Equals(attributes.@get("deny-extract-for-accessibility"));
            _deny_assembly = "true".Equals(attributes.@get("deny-assembly"));
            _deny_fill_form_fields = "true".Equals(attributes.@get("deny-fill-form-fields"));

            _user_password_bytes = ByteHelper.getBytes(_user_password);
            _owner_password_bytes = ByteHelper.getBytes(_owner_password);

            // Starts with every bit set except bits 1 and 2, then clears one bit per denied right,
            // counting from 1. Denying print and modify gives 0xFFFFFFFC, then 0xFFFFFFF8, then
            // 0xFFFFFFF0.
            _P_entry = 0xfffffffc;
            _P_entry = setBitIf(_P_entry, 3, _deny_print);
            _P_entry = setBitIf(_P_entry, 4, _deny_modify);
            _P_entry = setBitIf(_P_entry, 5, _deny_extract);
            _P_entry = setBitIf(_P_entry, 6, _deny_modify_annotations_and_fields);
            _P_entry = setBitIf(_P_entry, 9, _deny_fill_form_fields);
            _P_entry = setBitIf(_P_entry, 10, _deny_extract_for_accessibility);
            _P_entry = setBitIf(_P_entry, 11, _deny_assembly);
            _P_entry = setBitIf(_P_entry, 12, _deny_print_high_resolution);

            _user_password_padded = padString(_user_password_bytes);

            computeDocumentId();
            computeOValue();

            // createEncryptionKey reads _O_value, so it must follow computeOValue, and
            // computeUValue reads the key it produces.
            createEncryptionKey();
            computeUValue();
        }

        /// <summary>
        /// Sets only the document id; the key, O and U values and permission word stay unset.
        /// </summary>
        public EncryptorRevision3(DocumentBase doc)
            : base(3, 2)
        {
            computeDocumentId();
        }

        /// <summary>
        /// Bits are numbered from 1, so bit 3 clears the mask 1 &lt;&lt; 2 = 4; when deny is false
        /// the word is returned unchanged.
        /// </summary>
        uint setBitIf(uint initial, int bit, bool deny)
        {
            if (deny)
            {
                uint flag = ((uint)1) << (bit - 1);
                initial &= ~flag;
            }

            return initial;
        }

        public override byte[] getU()
        {
            return _U_value;
        }

        public override byte[] getO()
        {
            return _O_value;
        }

        public override uint getPEntry()
        {
            return _P_entry;
        }

        public override byte[] getDocumentId()
        {
            return _document_id;
        }

        public override int getKeyLengthBits()
        {
            return KEYLEN_BITS;
        }

        /// <summary>
        /// Hashes 84 bytes: the padded user password, the O value, the permission word low byte
        /// first, and the 16-byte document id.
        /// </summary>
        void createEncryptionKey()
        {
            byte[] finalHash = (byte[])_user_password_padded.Clone();
            MD5 md5 = MD5.Create();
            md5.Initialize();

            // uint is 32 bits
            uint p = _P_entry;
            byte p1 = (byte)p;
            byte p2 = (byte)(p >> 8);
            byte p3 = (byte)(p >> 16);
            byte p4 = (byte)(p >> 24);

            byte[] pBytes = new byte[4];
            pBytes[0] = p1;
            pBytes[1] = p2;
            pBytes[2] = p3;
            pBytes[3] = p4;
            byte[] toDigest = new byte[finalHash.Length + _O_value.Length + pBytes.Length + _document_id.Length];
            int offset = 0;
            Array.Copy(finalHash, 0, toDigest, offset, finalHash.Length);
            offset += finalHash.Length;
            Array.Copy(_O_value, 0, toDigest, offset, _O_value.Length);
            offset += _O_value.Length;
            Array.Copy(pBytes, 0, toDigest, offset, pBytes.Length);
            Array.Copy(_document_id, 0, toDigest, offset + pBytes.Length, _document_id.Length);


            byte[] digest = md5.ComputeHash(toDigest);

            // Fifty times, the first 16 digest bytes are rehashed and written back over
            // themselves; the final first 16 bytes become the file key.
            for (int i = 0; i < 50; i++)
            {
                Array.Copy(md5.ComputeHash(digest, 0, _encryption_key.Length), digest, _encryption_key.Length);
            }
            Array.Copy(digest, 0, _encryption_key, 0, _encryption_key.Length);
        }

        /// <summary>
        /// Copies at most 32 bytes and fills the rest from the padding table; an empty password
        /// yields the padding table itself.
        /// </summary>
        public byte[] padString(byte[] password)
        {
            byte[] finalPassword = new byte[ENC_LEN];
            if (password.Length >= ENC_LEN)
            {
                Array.Copy(password, 0, finalPassword, 0, ENC_LEN);
            }
            else
            {
                Array.Copy(password, 0, finalPassword, 0, password.Length);
                Array.Copy(padding, 0, finalPassword, password.Length, ENC_LEN - password.Length);
            }
            return finalPassword;
        }

        void computeOValue()
        {
            byte[] passwordPadded = null;
            // With an empty owner password, the owner key is derived from the user password
            // instead.
            if (string.IsNullOrEmpty(_owner_password))
            {
                passwordPadded = padString(_user_password_bytes);
            }
            else
            {
                passwordPadded = padString(_owner_password_bytes);
            }

            MD5 md5 = MD5.Create();
            md5.Initialize();

            byte[] ownerHash = md5.ComputeHash(passwordPadded);
            // Starts as a copy of the padded user password and is encrypted in place by each RC4
            // pass below.
            _O_value = (byte[])_user_password_padded.Clone();

            // O value is based on the hash of the user password hash
            for (int i = 0; i < 50; i++)
            {
                // Each of the 50 rounds hashes the first 16 bytes of the owner hash and writes the
                // digest back over those bytes.
                Array.Copy(md5.ComputeHash(ownerHash, 0, _encryption_key.Length), ownerHash, _encryption_key.Length);
            }

            byte[] xor = new byte[_encryption_key.Length];

            RC4 rc4 = new RC4();
            RC4.rc4_key rc4Key = new RC4.rc4_key();

            // then 19 iterations of the user password hash xor'ed against itself and encrypted against a progressively changing key.
            for (int i = 0; i < 20; i++)
            {
                // Pass i uses the owner hash with every byte XORed with i, so pass 0 uses the hash
                // itself and pass 19 XORs each byte with 0x13.
                byte iByte = (byte)i;
                for (int j = 0; j < _encryption_key.Length; j++)
                {
                    xor[j] = (byte)(ownerHash[j] ^ iByte);
                }
                rc4.prepare_key(xor, xor.Length, rc4Key);
                rc4.encrypt(_O_value, _O_value.Length, rc4Key);
            }
        }

        void computeUValue()
        {
            // Only the first 16 of the 32 bytes are filled and encrypted below; the last 16 stay
            // zero.
            _U_value = new byte[ENC_LEN];

            RC4.rc4_key rc4Key = new RC4.rc4_key();
            RC4 rc4 = new RC4();

            byte[] padCopy = new byte[padding.Length];
            Array.Copy(padding, 0, padCopy, 0, padding.Length);

            // The MD5 digest of the padding table followed by the document id seeds the first 16
            // bytes of the U value.
            byte[] test = new byte[padding.Length + _document_id.Length];
            Array.Copy(padding, test, padding.Length);
            Array.Copy(_document_id, 0, test, padding.Length, _document_id.Length);

            MD5 md5 = MD5.Create();
            md5.Initialize();
            byte[] hash = md5.ComputeHash(test);
            Array.Copy(hash, 0, _U_value, 0, 16);

            // then 19 iterations of the hash xor'ed against a progressively changing key.
            for (int i = 0; i < 20; i++)
            {
                // hash is reused as a key buffer: each pass writes the file key XORed with the
                // pass index into its first 16 bytes, then RC4-encrypts the first 16 bytes of the
                // U value with it.
                byte j = (byte)i;
                for (int k = 0; k < _encryption_key.Length; k++)
                {
                    hash[k] = (byte)(_encryption_key[k] ^ j);
                }

                rc4.prepare_key(hash, _encryption_key.Length, rc4Key);
                rc4.encrypt(_U_value, 16, rc4Key);
            }
        }

        /// <summary>
        /// The resulting 16 bytes feed both createEncryptionKey and computeUValue, so runs at
        /// different times give different keys for the same passwords.
        /// </summary>
        void computeDocumentId()
        {
            // The document id is a hash of the current date and time.

            StringBuilder timestr = new StringBuilder();
            timestr.AppendFormat(Convert.ToString(DateTime.Now), Array.Empty<object>());

            byte[] time = ByteHelper.getBytes(timestr);
            _document_id = MD5.Create().ComputeHash(time);
        }

        // as of 1.4 we have not used 'relative' addressing when encrypting streams because of a quirk of Acrobat Reader
        // with encrypted content
        public override byte[] encryptStream(PDFObject pdfObject, byte[] data)
        {
            // The key input is 21 bytes: the 16-byte file key, the object number's low three bytes
            // low first, and two zero bytes for generation 0.
            byte[] temp = new byte[_encryption_key.Length + 5];
            Array.Copy(_encryption_key, 0, temp, 0, _encryption_key.Length);
            int p = _encryption_key.Length;
            int m = pdfObject.getNumber().Value;
            int n = 0;
            // extend to 3 bytes. (why this is a byte-oriented operation is not clear)
            byte m1 = (byte)m;
            byte m2 = (byte)(m >> 8);
            byte m3 = (byte)(m >> 16);
            temp[p++] = m1;
            temp[p++] = m2;
            temp[p++] = m3;
            // extend to 5 bytes
            byte n1 = (byte)n;
            byte n2 = (byte)(n >> 8);
            temp[p++] = n1;
            temp[p++] = n2;

            // create digest of encryption key and translation to specific object
            MD5 md5 = MD5.Create();
            byte[] digest = md5.ComputeHash(temp);

            // Size of result of md5 hash computation
            int littlerLength = Math.Min(_encryption_key.Length + 5, 16);

            // min(16 + 5, 16) is 16, so all 16 digest bytes become the RC4 key.
            Array.Copy(digest, 0, temp, 0, littlerLength);

            RC4.rc4_key rc4Key = new RC4.rc4_key();
            RC4 rc4 = new RC4();
            rc4.prepare_key(temp, littlerLength, rc4Key);

            // The caller's array is encrypted in place and the same array is returned.
            rc4.encrypt(data, data.Length, rc4Key);
            return data;
        }
    }
}
