/*
 * Implements the RC4 stream cipher. prepare_key fills an rc4_key with a permutation derived from
 * the key bytes, and encrypt XORs a buffer in place with the keystream. The key object keeps the
 * permutation and both indices between calls, so successive encrypt calls continue one stream.
 * Running encrypt with a freshly prepared identical key decrypts.
 */
namespace ibex4.utils;

class RC4
{
    const int buf_size = 1024;

    void swap_byte(ref byte x, ref byte y)
    {
        byte tmp;
        tmp = x;
        x = y;
        y = tmp;
    }

    public void prepare_key(byte[] key_data_ptr, int key_data_len, rc4_key key)
    {
        byte index1, index2;
        byte[] state;
        short counter;

        state = key.state;
        for (counter = 0; counter < 256; counter++)
        {
            state[counter] = (byte)counter;
        }
        key.ax = 0;
        key.ay = 0;
        index1 = 0;
        index2 = 0;

        for (counter = 0; counter < 256; counter++)
        {
            // key_data_len must be positive. Because there are only 256 rounds, key bytes past the
            // first 256 are never read.
            index2 = (byte)((key_data_ptr[index1] + state[counter] + index2) % 256);
            swap_byte(ref state[counter], ref state[index2]);
            index1 = (byte)((index1 + 1) % key_data_len);
        }
    }

    public void encrypt(byte[] buffer_ptr, int buffer_len, rc4_key key)
    {
        byte x = key.ax;
        byte y = key.ay;
        byte[] state = key.state;
        byte xorIndex;

        for (int i = 0; i < buffer_len; i++)
        {
            x = (byte)((x + 1) % 256);
            y = (byte)((state[x] + y) % 256);
            swap_byte(ref state[x], ref state[y]);
            xorIndex = (byte)((state[x] + state[y]) % 256);

            buffer_ptr[i] ^= state[xorIndex];
        }
        key.ax = x;
        key.ay = y;
    }

    internal class rc4_key
    {
        public byte ax, ay;
        public byte[] state = new byte[256];
    }
}
