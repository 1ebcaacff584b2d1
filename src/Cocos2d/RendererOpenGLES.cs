/*
 * Packs a wide-character device-mode record into a raw byte buffer by hand and passes it to
 * ChangeDisplaySettingsEx in coredll to rotate the screen. SelfMarshalledStruct owns a fixed-size
 * byte array and reads or writes typed values at byte offsets with BitConverter, so values are
 * stored in host byte order. devicemodeW maps each record field to a fixed offset in a 192-byte
 * buffer. ScreenMode.ChangeMode fills in only the orientation and hands the whole buffer to the
 * native call as a byte array.
 */
using System;
using System.Runtime.InteropServices;

namespace Cocos2d
{
    /// <summary>
    /// Base for records laid out by explicit byte offsets instead of by the marshaller: subclasses
    /// expose properties that call the typed getters and setters below with fixed offsets. No
    /// accessor checks bounds beyond what BitConverter and Buffer.BlockCopy do, so an offset too
    /// near the end throws.
    /// </summary>
    internal class SelfMarshalledStruct
    {
        protected byte[] data;

        public SelfMarshalledStruct(int size)
        {
            // The buffer starts all zero, so a field that is never set reads as 0 and a string
            // field reads as empty.
            data = new byte[size];
        }

        public char GetChar(int offset)
        {
            return BitConverter.ToChar(data, offset);
        }

        public void SetChar(int offset, char val)
        {
            // Each setter turns the value into its bytes in host order and copies exactly the
            // type's width at the offset: 2 bytes here, 4 for 32-bit values. Neighbouring fields
            // are left untouched.
            Buffer.BlockCopy(BitConverter.GetBytes(val), 0, data, offset, 2);
        }

        public Int32 GetInt32(int offset)
        {
            return BitConverter.ToInt32(data, offset);
        }

        public void SetInt32(int offset, Int32 val)
        {
            Buffer.BlockCopy(BitConverter.GetBytes(val), 0, data, offset, 4);
        }

        public UInt32 GetUInt32(int offset)
        {
            return BitConverter.ToUInt32(data, offset);
        }

        public void SetUInt32(int offset, UInt32 val)
        {
            Buffer.BlockCopy(BitConverter.GetBytes(val), 0, data, offset, 4);
        }

        public Int16 GetInt16(int offset)
        {
            return BitConverter.ToInt16(data, offset);
        }

        public void SetInt16(int offset, Int16 val)
        {
            Buffer.BlockCopy(BitConverter.GetBytes(val), 0, data, offset, 2);
        }

        public UInt16 GetUInt16(int offset)
        {
            return BitConverter.ToUInt16(data, offset);
        }

        public void SetUInt16(int offset, UInt16 val)
        {
            Buffer.BlockCopy(BitConverter.GetBytes(val), 0, data, offset, 2);
        }

        /// <summary>
        /// Here len counts bytes, not characters: 64 bytes decode to 32 UTF-16 characters, and the
        /// NUL padding left by SetStringUni is trimmed off the end.
        /// </summary>
        public string GetStringUni(int offset, int len)
        {
            return System.Text.Encoding.Unicode.GetString(data, offset, len).TrimEnd('\0');
        }

        public void SetStringUni(string str, int offset, int len)
        {
            // Here len counts characters, not bytes. The field is cleared first, so the NULs after
            // a shorter string end it.
            Array.Clear(data, offset, len * 2);
            // A longer string is cut to len characters. For example, a 40-character name with len
            // 32 keeps its first 32 characters, which fill all 64 bytes and leave no NUL.
            System.Text.Encoding.Unicode.GetBytes(str, 0, Math.Min(str.Length, len), data, offset);
        }
        
        public byte this[int offset]
        {
            get { return data[offset]; }
            set { data[offset] = value; }
        }

        /// <summary>
        /// Dispatches on the requested type and returns the value boxed as that type; any other
        /// type, including string and non-primitive types, gives null.
        /// </summary>
        public object Get(Type t, int offset)
        {
            if (t.IsPrimitive)
            {
                if (t.BaseType == typeof(Int32) || t == typeof(Int32))
                    return GetInt32(offset);
                else if (t.BaseType == typeof(Int16) || t == typeof(Int16))
                    return GetInt16(offset);
                else if (t.BaseType == typeof(UInt32) || t == typeof(UInt32))
                    return GetUInt32(offset);
                else if (t.BaseType == typeof(UInt16) || t == typeof(UInt16))
                    return GetUInt16(offset);
                else if (t.BaseType == typeof(Byte) || t == typeof(Byte))
                    return this[offset];
            }
            return null;
        }

        /// <summary>
        /// Val must be boxed as exactly the matching type, because unboxing casts do not convert; a
        /// boxed int passed with typeof(UInt16) throws InvalidCastException. Types not listed are
        /// ignored without error.
        /// </summary>
        public void Set(Type t, int offset, object Val)
        {
            if (t.IsPrimitive)
            {
                if (t.BaseType == typeof(Int32) || t == typeof(Int32))
                    SetInt32(offset, (Int32)Val);
                else if (t.BaseType == typeof(Int16) || t == typeof(Int16))
                    SetInt16(offset, (Int16)Val);
                else if (t.BaseType == typeof(UInt32) || t == typeof(UInt32))
                    SetUInt32(offset, (UInt32)Val);
                else if (t.BaseType == typeof(UInt16) || t == typeof(UInt16))
                    SetUInt16(offset, (UInt16)Val);
                else if (t.BaseType == typeof(Byte) || t == typeof(Byte))
                    this[offset] = (Byte)Val;
            }
            else if (t == typeof(string))
            {
                // The field length is taken from the string itself, so exactly Length*2 bytes are
                // written and no terminator is added.
                SetStringUni((string)Val, offset, ((string)Val).Length);
            }
        }

        /// <summary>
        /// Returns the live buffer, not a copy, so writes through it change the record, and it can
        /// be handed straight to native code.
        /// </summary>
        public byte[] Data
        {
            get { return data; }
        }
    }

    /// <summary>
    /// Layout: two 32-character name fields, 16-bit fields from offset 64, and 32-bit display
    /// fields from 168 through 188. The last field ends exactly at the 192-byte size.
    /// </summary>
    internal class devicemodeW : SelfMarshalledStruct
    {
        public devicemodeW() : base(192)
        {
            // The record carries its own size: 192 is written at offset 68.
            dmSize = (UInt16)this.Data.Length;
        }

        public string dmDeviceName
        {
            get { return GetStringUni(0, 64); }
            // The getter passes 64 bytes and the setter passes 32 characters; both cover the same
            // 64-byte span.
            set { SetStringUni(value, 0, 32); }
        }
        public UInt16 dmSpecVersion
        {
            get { return GetUInt16(64); }
            set { SetUInt16(64, value); }
        }
        public UInt16 dmDriverVersion
        {
            get { return GetUInt16(66); }
            set { SetUInt16(66, value); }
        }
        public UInt16 dmSize
        {
            get { return GetUInt16(68); }
            set { SetUInt16(68, value); }
        }
        public UInt16 dmDriverExtra
        {
            get { return GetUInt16(70); }
            set { SetUInt16(70, value); }
        }
        /// <summary>
        /// Bit flags that tell the native call which of the later fields it should read.
        /// </summary>
        public DM_Fields dmFields
        {
            get { return (DM_Fields)GetUInt32(72); }
            set { SetUInt32(72, (UInt32)value); }
        }
        public DM_Orient dmOrientation
        {
            get { return (DM_Orient)GetInt16(76); }
            set { SetInt16(76, (Int16)value); }
        }
        public Int16 dmPaperSize
        {
            get { return GetInt16(78); }
            set { SetInt16(78, value); }
        }
        public Int16 dmPaperLength
        {
            get { return GetInt16(80); }
            set { SetInt16(80, value); }
        }
        public Int16 dmPaperWidth
        {
            get { return GetInt16(82); }
            set { SetInt16(82, value); }
        }
        public Int16 dmScale
        {
            get { return GetInt16(84); }
            set { SetInt16(84, value); }
        }
        public Int16 dmCopies
        {
            get { return GetInt16(86); }
            set { SetInt16(86, value); }
        }
        public Int16 dmDefaultSource
        {
            get { return GetInt16(88); }
            set { SetInt16(88, value); }
        }
        public Int16 dmPrintQuality
        {
            get { return GetInt16(90); }
            set { SetInt16(90, value); }
        }
        public Int16 dmColor
        {
            get { return GetInt16(92); }
            set { SetInt16(92, value); }
        }
        public Int16 dmDuplex
        {
            get { return GetInt16(94); }
            set { SetInt16(94, value); }
        }
        public Int16 dmYResolution
        {
            get { return GetInt16(96); }
            set { SetInt16(96, value); }
        }
        public Int16 dmTTOption
        {
            get { return GetInt16(98); }
            set { SetInt16(98, value); }
        }
        public Int16 dmCollate
        {
            get { return GetInt16(100); }
            set { SetInt16(100, value); }
        }
        public string dmFormName
        {
            get { return GetStringUni(102, 64); }
            set { SetStringUni(value, 102, 32); }
        }
        public UInt16 dmLogPixels
        {
            get { return GetUInt16(166); }
            set { SetUInt16(166, value); }
        }
        public UInt32 dmBitsPerPel
        {
            get { return GetUInt32(168); }
            set { SetUInt32(168, value); }
        }
        public UInt32 dmPelsWidth
        {
            get { return GetUInt32(172); }
            set { SetUInt32(172, value); }
        }
        public UInt32 dmPelsHeight
        {
            get { return GetUInt32(176); }
            set { SetUInt32(176, value); }
        }
        public UInt32 dmDisplayFlags
        {
            get { return GetUInt32(180); }
            set { SetUInt32(180, value); }
        }
        public UInt32 dmDisplayFrequency
        {
            get { return GetUInt32(184); }
            set { SetUInt32(184, value); }
        }
        /// <summary>
        /// Stored as a 32-bit value in the last four bytes of the buffer and read back through a
        /// cast to DMD.
        /// </summary>
        public DMD dmDisplayOrientation
        {
            get { return (DMD)GetUInt32(188); }
            set { SetUInt32(188, (UInt32)value); }
        }
    }

    internal static class ScreenMode
    {
        [DllImport("coredll.dll")]
        internal extern static CDSRet ChangeDisplaySettingsEx(string lpszDeviceName,
                    Byte[] lpDevMode, IntPtr hwnd, CDSFlags dwflags, IntPtr lParam);

        /// <summary>
        /// Only the orientation flag is set, so the call is asked to change nothing but the
        /// rotation. A degree other than 0, 90, 180 or 270 leaves the orientation field at the
        /// buffer's zero bytes while the flag still names it.
        /// </summary>
        public static CDSRet ChangeMode(int degree)
        {
            devicemodeW dm = new devicemodeW();
            dm.dmFields = DM_Fields.DM_DISPLAYORIENTATION;
            if (degree == 0)
            {
                dm.dmDisplayOrientation = DMD.DMDO_0;
            }
            else if (degree == 90)
            {
                dm.dmDisplayOrientation = DMD.DMDO_90;
            }
            else if (degree == 180)
            {
                dm.dmDisplayOrientation = DMD.DMDO_180;
            }
            else if (degree == 270)
            {
                dm.dmDisplayOrientation = DMD.DMDO_270;
            }

            // The native result code is handed back to the caller unchanged.
            return ChangeDisplaySettingsEx(null,
                                    dm.Data,
                                    IntPtr.Zero, CDSFlags.None, IntPtr.Zero);
        }
    }
}
