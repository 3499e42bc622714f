/*
 * Packs a list of integer codes into bytes, each as 4 big-endian bytes through
 * CSharpTcpClient.ToBytes. DTCObj wraps one title string in a Java.Lang.Object so it can go where
 * Java objects are expected.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace TheUI
{
    public class DTCDataCondense
    {
        public static byte[] ToBytes(List<int> DTCValues)
        {
            var ms = new MemoryStream();
            var bw = new BinaryWriter(ms);

            // Three values give 12 bytes; an empty list gives an empty array.
            foreach (int value in DTCValues)
            {
                bw.Write(CSharpTcpClient.ToBytes(value));
            }

            return ms.ToArray();
        }
    }

    public class DTCObj : Java.Lang.Object
    {
        string title;

        public DTCObj(string title)
        {
            this.title = title;
        }

        public string Title
        {
            get
            {
                return this.title;
            }
            set
            {
                this.title = value;
            }
        }
    }
}
