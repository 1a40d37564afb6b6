/*
 * Frames a message as start byte 0x02, the UTF-8 header text, end byte 0x03, then an optional raw
 * body, and readPacket splits such a frame back apart. The reader takes the first 0x03 after the
 * start as the end of the header, so the header text must not contain that byte.
 */
using System;
using System.Text;

namespace Prilelix.Network
{
    class Packet
    {
        //.header.body.
        public static byte[] createPacket(string headerData, byte[] extraData = null)
        {
            byte[] byteArr = null;
            if (extraData == null)
            {
                byte[] headerBytes = System.Text.Encoding.UTF8.GetBytes(headerData);
                // Example: header "{}" encodes to 2 bytes, so the frame is 02 7B 7D 03, 4 bytes in
                // total.
                byteArr = new byte[headerBytes.Length + 2];

                byteArr[0] = 0x02;
                Array.Copy(headerBytes, 0, byteArr, 1, headerBytes.Length);
                byteArr[1 + headerBytes.Length] = 0x03;
            }
            else
            {
                byte[] headerBytes = System.Text.Encoding.UTF8.GetBytes(headerData);
                byteArr = new byte[headerBytes.Length + 2 + extraData.Length];

                byteArr[0] = 0x02;
                Array.Copy(headerBytes, 0, byteArr, 1, headerBytes.Length);
                byteArr[1 + headerBytes.Length] = 0x03;

                // The body starts right after the end marker, at index 2 + header length.
                Array.Copy(extraData, 0, byteArr, 2 + headerBytes.Length, extraData.Length);
            }
            return byteArr;
        }
        /// <summary>
        /// Returns false, with an empty header and a null body, when the input is empty, does not
        /// begin with 0x02, or has no end marker (end stays -1, GetString throws and the catch
        /// falls through).
        /// </summary>
        public static bool readPacket(byte[] input, out string headerData, out byte[] extraData)
        {
            try
            {
                if (input[0] == 0x02)
                {
                    int end=-1;
                    for( int i=1;i< input.Length;i++)
                    {
                        if (input[i] == 0x03)
                        {
                            end = i;
                            break;
                        }
                    }
                    headerData = Encoding.UTF8.GetString(input, 1, end-1);
                    extraData =  null;
                    // A frame that ends at its end marker has no body, so extraData stays null.
                    if (end != input.Length - 1)
                    {
                        // Body length is input.Length - 1 - end. Example: a 10-byte input with the
                        // end marker at index 4 gives bytes 5 to 9, which is 5 bytes.
                        extraData = new byte[input.Length - 1 - (end)];
                        Array.Copy(input, end+1, extraData, 0, extraData.Length);
                    }
                    return true;
                }
            }
            catch( Exception e)
            {

            }

            headerData = "";
            extraData = null;
            return false;
        }
    }
}
