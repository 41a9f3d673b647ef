namespace ibex4.utils;

class CharUtils
{
    /** 
	* Converts a 2 byte character code into the external character ID used by pdf_write
	* @param characterCode integer code of character
	* @return string representation
	*/
    public static string expandcharCode(int characterCode)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        string s;

        // Splits the low 16 bits into two bytes. Bits above bit 15 end up in hibyte and make the
        // string longer.
        int lobyte = characterCode & 0xff;
        int hibyte = characterCode >> 8;

        sb.Append(Convert.ToString(hibyte, 16));

        // Pads each byte to two hex digits. Example: 0x0041 becomes "0041".
        if (sb.Length < 2)        // Double initial '0' Appending seems necessary to force '00' in drawString
            sb.Insert(0, "0");

        s = Convert.ToString(lobyte, 16);
        if (s.Length < 2)
        {
            sb.Append("0");
        }
        sb.Append(s);
        
        // The hex digits are upper case.
        return sb.ToString().ToUpper();
    }

}
