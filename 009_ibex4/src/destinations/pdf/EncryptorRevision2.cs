/*
 * Sets up 40-bit RC4 encryption for a PDF, with owner and user passwords and permission flags read
 * from an attribute map. The full constructor pads the user password, builds a document id from
 * the current time, then computes the O value from the owner password, then the U value. The U
 * value step first derives the 5-byte file key from the padded user password, the O value, the
 * permission word and the document id, so the order matters because each step reads the previous
 * one's output. encryptStream then derives a per-object key from the file key and the object
 * number and RC4-encrypts the data in place.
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
    class EncryptorRevision2 : EncryptorBase
    {
        /// <summary>
        /// Fixed 32-byte table that fills out short passwords and is encrypted to form the U value.
        /// </summary>
        static byte[] padding = new byte[]
        {
      (byte)0x28,(byte)0xBF,(byte)0x4E,(byte)0x5E,(byte)0x4E,(byte)0x75,
      (byte)0x8A,0x41,0x64,0x00,0x4E,0x56,
      (byte)0xFF,(byte)0xFA,0x01,0x08,
      0x2E,0x2E,0x00,(byte)0xB6,(byte)0xD0,
      0x68,0x3E,(byte)0x80,0x2F,0x0C,
      (byte)0xA9,(byte)0xFE,0x64,0x53,
      0x69,0x7A
        };

        /// <summary>
        /// Single-bit permission masks; the constructor clears these from an all-ones word to deny
        /// rights.
        /// </summary>
        public static uint PERMIT_BIT1 = 1;
        public static uint PERMIT_BIT2 = 2;
        public static uint PERMIT_PRINT = 4;
        public static uint PERMIT_MODIFY = 8;
        public static uint PERMIT_COPY_FROM = 16;
        public static uint PERMIT_ADD_MODIFY_ANNOTATIONS = 32;
        static uint ToExp32 = 0xffffffff;

        string _userPassword;
        string _ownerPassword;

        byte[] _userPasswordBytes;
        byte[] _ownerPasswordBytes;

        byte[] _OValue;
        byte[] _UValue;
        /// <summary>
        /// Five bytes gives the 40-bit key that getKeyLengthBits reports.
        /// </summary>
        byte[] _encryptionKey = new byte[5];

        byte[] _documentId;

        byte[] _userPadded;

        public uint _pEntry;

        bool _denyPrint;
        bool _denyModify;
        bool _denyExtract;

        const int ENC_LEN = 32;

        EncryptorRevision2()
            : base(2, 1)
        {

        }

        public EncryptorRevision2(DocumentBase doc, ExtendedMap<string, string> attributes)
            : base(2, 1)
        {
            _userPassword = attributes.@get("user-password");
            _ownerPassword = attributes.@get("owner-password");

            // A missing user password becomes empty, and a missing owner password takes the user
            // password's value.
            if (_userPassword == null)
                _userPassword = "";
            if (_ownerPassword == null)
                _ownerPassword = _userPassword;

            string val = attributes.@get("deny-print");
            // Only the exact string "true" denies a right; CompareTo against null returns a
            // positive value, so an absent attribute leaves the right allowed.
            if ("true".CompareTo(val) == 0)
                _denyPrint = true;

            val = attributes.@get("deny-modify");
            if ("true".CompareTo(val) == 0)
                _denyModify = true;
            
            val = attributes.@get("deny-extract");
            if ("true".CompareTo(val) == 0)
                _denyExtract = true;

            _userPasswordBytes = ByteHelper.getBytes(_userPassword);
            _ownerPasswordBytes = ByteHelper.getBytes(_ownerPassword);

            // Starts from all 32 bits set and clears the two lowest bits; denying only printing
            // then gives 0xFFFFFFF8.
            _pEntry = ToExp32;
            _pEntry &= ~PERMIT_BIT1;
            _pEntry &= ~PERMIT_BIT2;

            if (_denyPrint)
                _pEntry &= ~PERMIT_PRINT;
            if (_denyModify)
                _pEntry &= ~PERMIT_MODIFY;
            if (_denyExtract)
                _pEntry &= ~PERMIT_COPY_FROM;

            _userPadded = padString(_userPasswordBytes);

            // The O value needs the padded user password, and the U value step derives the key
            // from the O value and document id, so these calls must stay in this order.
            computeDocumentId();
            computeOValue();
            computeUValue();
        }

        /// <summary>
        /// Sets only the document id; the passwords, O and U values, key and permission word are
        /// left unset, with _pEntry at 0.
        /// </summary>
        public EncryptorRevision2(DocumentBase doc)
            : base(2, 1)
        {
            computeDocumentId();
        }

        public override byte[] getU()
        {
            return _UValue;
        }

        public override byte[] getO()
        {
            return _OValue;
        }

        public override uint getPEntry()
        {
            return _pEntry;
        }

        public override int getKeyLengthBits()
        {
            return 40;
        }

        public override byte[] getDocumentId()
        {
            return _documentId;
        }

        /// <summary>
        /// Concatenates the padded user password (32 bytes), the O value (32), the permission word
        /// low byte first (4) and the document id (16) into 84 bytes. It hashes them with MD5 and
        /// keeps the first 5 digest bytes as the file key.
        /// </summary>
        void createEncryptionKey()
        {
            byte[] finalHash = (byte[])_userPadded.Clone();

            MD5 md5 = MD5.Create();
            md5.Initialize();
            byte[] pBytes;

            uint p = _pEntry;
            byte p1 = (byte)p;
            byte p2 = (byte)(p >> 8);
            byte p3 = (byte)(p >> 16);
            byte p4 = (byte)(p >> 24);

            byte[] toDigest = new byte[finalHash.Length + _OValue.Length +
                                      4 + _documentId.Length];
            int offset = 0;
            Array.Copy(finalHash, 0, toDigest, offset, finalHash.Length);
            offset += finalHash.Length;
            Array.Copy(_OValue, 0, toDigest, offset, _OValue.Length);
            offset += _OValue.Length;
            // pBytes is the same array as toDigest, so these four writes land directly after the O
            // value.
            pBytes = toDigest;
            pBytes[offset++] = p1;
            pBytes[offset++] = p2;
            pBytes[offset++] = p3;
            pBytes[offset++] = p4;
            Array.Copy(_documentId, 0, toDigest, offset, _documentId.Length);

            Array.Copy(md5.ComputeHash(toDigest), 0, _encryptionKey, 0, _encryptionKey.Length);
        }

        /// <summary>
        /// Truncates to 32 bytes or fills the tail from the padding table; a 5-byte password keeps
        /// its 5 bytes followed by the first 27 padding bytes.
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
                Array.Copy(padding, 0, finalPassword, password.Length,
                           ENC_LEN - password.Length);
            }
            return finalPassword;
        }

        /// <summary>
        /// The RC4 key is the first 5 bytes of the MD5 digest of the padded owner password; it
        /// encrypts a copy of the padded user password to give the 32-byte O value.
        /// </summary>
        void computeOValue()
        {
            byte[] passwordPadded = null;
            if (_ownerPassword == null)
            {
                passwordPadded = (byte[])_userPadded.Clone();
            }
            else
            {
                passwordPadded = padString(_ownerPasswordBytes);
            }

            MD5 md5 = MD5.Create();
            md5.Initialize();

            byte[] digest = md5.ComputeHash(passwordPadded);

            RC4.rc4_key rc4Key = new RC4.rc4_key();
            RC4 rc4 = new RC4();
            rc4.prepare_key(digest, 5, rc4Key);

            byte[] hashArray = (byte[])_userPadded.Clone();

            rc4.encrypt(hashArray, hashArray.Length, rc4Key);

            _OValue = hashArray;
        }

        void computeUValue()
        {
            // Initialise the encryption key, using a key-dependent pseudo-random pad
            createEncryptionKey();

            // Base the U value on the encryption key and the pseudo-random pad
            RC4.rc4_key rc4Key = new RC4.rc4_key();
            RC4 rc4 = new RC4();

            // The U value is the padding table RC4-encrypted with the 5-byte file key, so it
            // depends on both passwords only through that key.
            rc4.prepare_key(_encryptionKey, _encryptionKey.Length, rc4Key);
            byte[] checkArray = new byte[padding.Length];
            Array.Copy(padding, 0, checkArray, 0, padding.Length);
            rc4.encrypt(checkArray, checkArray.Length, rc4Key);
            _UValue = checkArray;
        }

        /// <summary>
        /// The id is the first 16 bytes of the current local date-time string as converted by
        /// ByteHelper; a shorter string leaves the trailing bytes zero.
        /// </summary>
        void computeDocumentId()
        {
            StringBuilder timestr = new StringBuilder();
            timestr.AppendFormat(Convert.ToString(DateTime.Now), Array.Empty<object>());
            byte[] time = ByteHelper.getBytes(timestr);
            _documentId = new byte[16];
            Array.Copy(time, _documentId, Math.Min(16, time.Length));
        }


        // as of 1.4 we have not used 'relative' addressing when encrypting streams because of a quirk of Acrobat Reader
        // with encrypted content

        public override byte[] encryptStream(PDFObject pdfObject, byte[] data)
        {
            // The key input is 10 bytes: the 5-byte file key, the object number's low three bytes
            // low first, and two zero bytes for generation 0. For object 7 the bytes after the key
            // are 07 00 00 00 00.
            byte[] temp = new byte[10];
            Array.Copy(_encryptionKey, 0, temp, 0, _encryptionKey.Length);
            int p = _encryptionKey.Length;
            int m = pdfObject.getNumber().Value;
            int n = 0;
            // extend to 3 bytes. - byte-oriented operation
            byte m1 = (byte)m;
            byte m2 = (byte)(m >> 8);
            byte m3 = (byte)(m >> 16);
            temp[p++] = m1;
            temp[p++] = m2;
            temp[p++] = m3;
            // extend to 5 bytes - byte-oriented operation
            byte n1 = (byte)n;
            byte n2 = (byte)(n >> 8);
            temp[p++] = n1;
            temp[p++] = n2;

            MD5 md5 = MD5.Create();
            md5.Initialize();

            // create md5 hash
            Array.Copy(md5.ComputeHash(temp), 0, temp, 0, temp.Length);

            // By this point temp holds the first 10 bytes of the MD5 digest, and all 10 are used
            // as the RC4 key.
            RC4.rc4_key rc4Key = new RC4.rc4_key();
            RC4 rc4 = new RC4();
            rc4.prepare_key(temp, temp.Length, rc4Key);

            // The caller's array is encrypted in place and the same array is returned.
            rc4.encrypt(data, data.Length, rc4Key);
            return data;
        }
    };
}
