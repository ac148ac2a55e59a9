using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

[Flags]
internal enum AssemblyMode
{
    None = 0,
    UnknownCaller = 1,
    ExternalCaller = 2,
    ReflectionCaller = 4,
    InternalCaller = 16
}

internal static class StringProtector
{
    #region class DictionaryEntry
    internal struct DictionaryEntry
    {
        public int key;
        public string value;
    }
    #endregion

    #region class StringDictionary
    internal sealed class StringDictionary
    {
        private DictionaryEntry[] _dictionaryEntries;
        private int _dictionaryCount;

        public StringDictionary()
        {
            _dictionaryEntries = new DictionaryEntry[16];
        }

        public StringDictionary(int initialCapacity)
        {
            int size = 16;
            initialCapacity <<= 1;
            for (; size < initialCapacity && size > 0; size <<= 1) ;
            if (size < 0) size = 16;
            _dictionaryEntries = new DictionaryEntry[size];
        }

        public int Count
        {
            get
            {
                return _dictionaryCount;
            }
        }

        private void Resize()
        {
            DictionaryEntry[] oldEntries = _dictionaryEntries;
            int oldSize = oldEntries.Length;
            int newSize = oldSize * 2;
            if (newSize <= 0) return;
            DictionaryEntry[] newEntries = new DictionaryEntry[newSize];
            int k = 0;
            for (int i = 0; i < oldSize; i++)
            {
                string value = oldEntries[i].value;
                if (value != null)
                {
                    int key = oldEntries[i].key;
                    int ptr = key & (newSize - 1);
                    while (true)
                    {
                        if (newEntries[ptr].value == null)
                        {
                            newEntries[ptr].value = value;
                            newEntries[ptr].key = key;
                            k++;
                            break;
                        }
                        ptr++;
                        if (ptr >= newSize)
                            ptr = 0;
                    }
                }
            }
            _dictionaryEntries = newEntries;
            _dictionaryCount = k;
        }

        public string this[int key]
        {
            get
            {
                DictionaryEntry[] entries = _dictionaryEntries;
                int size = entries.Length;
                int ptr = key & (size - 1);
                string result = null;
                while (true)
                {
                    if (entries[ptr].key == key)
                    {
                        result = entries[ptr].value;
                        break;
                    }
                    if (entries[ptr].value == null)
                        break;
                    ptr++;
                    if (ptr >= size)
                        ptr = 0;
                }
                return result;
            }
        }

        public void Add(int key, string value)
        {
            DictionaryEntry[] entries = _dictionaryEntries;
            int oldSize = entries.Length;
            int tryCount = oldSize >> 1;
            int ptr = key & (oldSize - 1);
            while (true)
            {
                int k = entries[ptr].key;
                bool empty = entries[ptr].value == null;
                if ((k == key) || empty)
                {
                    entries[ptr].value = value;
                    if (empty)
                    {
                        entries[ptr].key = key;
                        _dictionaryCount++;
                        if (_dictionaryCount > tryCount)
                            Resize();
                    }
                    break;
                }
                ptr++;
                if (ptr >= oldSize)
                    ptr = 0;
            }
        }
    }
    #endregion

    #region class SemiNetBinaryReader
    private sealed class SemiNetBinaryReader
    {
        private Stream _input;
        private byte[] _buffer;

        public SemiNetBinaryReader(Stream input)
        {
            _input = input;
            _buffer = new byte[4];
        }

        public Stream GetStream()
        {
            return this._input;
        }

        public short ReadInt16()
        {
            FillBuffer(2);
            return (short)(_buffer[0] | (_buffer[1] << 8));
        }

        public int ReadInt32()
        {
            FillBuffer(4);
            return (int)(_buffer[0] | (_buffer[1] << 8) | (_buffer[2] << 0x10) | (_buffer[3] << 0x18));
        }

        private static void ThrowEOFException()
        {
            throw new EndOfStreamException();
        }

        private void FillBuffer(int bytes)
        {
            int bufferReadCount = 0;
            int readCount = 0;
            if (bytes == 1)
            {
                readCount = this._input.ReadByte();
                if (readCount == -1)
                    ThrowEOFException();
                _buffer[0] = (byte)readCount;
            }
            else
            {
                do
                {
                    readCount = this._input.Read(_buffer, bufferReadCount, bytes - bufferReadCount);
                    if (readCount == 0)
                        ThrowEOFException();
                    bufferReadCount += readCount;
                } while (bufferReadCount < bytes);
            }
        }

        public void Close()
        {
            Stream input = this._input;
            _input = null;
            if (input != null)
                input.Close();
            _buffer = null;
        }

        public byte[] ReadBytes(int count)
        {
            if (count < 0)
                throw new ArgumentOutOfRangeException();
            byte[] buffer = new byte[count];
            int offset = 0;
            do
            {
                int num2 = this._input.Read(buffer, offset, count);
                if (num2 == 0)
                    break;
                offset += num2;
                count -= num2;
            } while (count > 0);
            if (offset != buffer.Length)
            {
                byte[] dst = new byte[offset];
                Buffer.BlockCopy(buffer, 0, dst, 0, offset);
                buffer = dst;
            }
            return buffer;
        }
    }
    #endregion

    #region DeserializePool
    private static StringDictionary deserializerPool;
    private static SemiNetBinaryReader deserializerStream;
    private static byte[] deserializerData;
    private static short deserializerDataLength;
    private static int deserializerMode;
    private static byte[] deserializerKeyData;
    private static int deserializerPosition;
    private static int deserializerIndex;
    private static AssemblyMode assemblyMode;

    [MethodImpl(MethodImplOptions.NoInlining)]
    static StringProtector()
    {
        int initValue3 = 248606101;
        int initValue4 = -309352976 + initValue3;
        deserializerPool = new StringDictionary((-223314343 ^ initValue3) - initValue4);

        int nextIndex = 1;
        StackTrace stackTrace = new StackTrace(nextIndex, false);
        nextIndex--;
        StackFrame stackFrame = stackTrace.GetFrame(nextIndex);
        int index = -~~-~-~-~(2117271134 - initValue3 ^ initValue4) ^ -~-~~-~-~-~(initValue3 + -623556598 - initValue4);
        MethodBase method = stackFrame == null ? null : stackFrame.GetMethod();
        if (stackFrame != null) index ^= ~-~-(-~-~~-~(-4826610 - initValue3 + initValue4));
        Type declaringType = method == null ? null : method.DeclaringType;
        if (declaringType == typeof(RuntimeMethodHandle))
        {
            assemblyMode = AssemblyMode.ReflectionCaller | assemblyMode;
            index ^= (-223315143 ^ initValue3) - initValue4 + nextIndex;
        }
        else if (declaringType == null)
        {
            assemblyMode |= AssemblyMode.UnknownCaller;
            index ^= ~-(-~-~-~~-~(309315930 - initValue3 + initValue4));
        }
        else if (declaringType.Assembly != typeof(StringProtector).Assembly)
        {
            index ^= 414849241 + initValue3 - initValue4;
            assemblyMode |= AssemblyMode.ExternalCaller;
        }
        else
        {
            index ^= -~-~-~~-(-~~(309328942 - initValue3 + initValue4)) - nextIndex;
            assemblyMode = AssemblyMode.InternalCaller | assemblyMode;
        }
        deserializerIndex = index + deserializerIndex;
    }
    #endregion
    
    private static void Decode(byte[] sourceBuffer, int sourceIndex, byte[] destBuffer)
    {
        int destIndex = 0;
        int flags = 0;
        int flagMask = 0x80;
        int count = destBuffer.Length;
        while (destIndex < count)
        {
            flagMask = flagMask << 1;
            if (flagMask == 0x100)
            {
                flagMask = 1;
                flags = sourceBuffer[sourceIndex++];
            }
            if ((flags & flagMask) != 0)
            {
                int blockLength = (sourceBuffer[sourceIndex] >> 2) + 3;
                int sourceReadOffset = ((sourceBuffer[sourceIndex] << 8) | sourceBuffer[sourceIndex + 1]) & 0x3ff;
                sourceIndex += 2;
                int destReadIndex = destIndex - sourceReadOffset;
                if (destReadIndex < 0)
                    return;
                while (((--blockLength) >= 0) && (destIndex < count))
                {
                    destBuffer[destIndex++] = destBuffer[destReadIndex++];
                }
            }
            else
            {
                destBuffer[destIndex++] = sourceBuffer[sourceIndex++];
            }
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string Unprotect(int num)
    {
        int initValue5 = 741223955;
        int num15 = initValue5 ^ 496005932;
        string result;
        lock (deserializerPool)
        {
            int deserializedTag;
            int len;
            byte[] rentedBuffer;
            while (true)
            {
                result = deserializerPool[num];
                if (result != null)
                    return result;
                if (deserializerStream == null)
                {
                    Assembly currentAssembly = Assembly.GetExecutingAssembly();
                    Assembly callingAssembly = Assembly.GetCallingAssembly();
                    deserializerMode |= 1577393620 - initValue5 - num15;
                    Assembly executingAssembly3 = currentAssembly;
                    StringBuilder sb = new StringBuilder();
                    int value5 = -1038248775 + initValue5 + num15;
                    sb.Append((char)value5).Append((char)(value5 >> 0x10));
                    value5 = (initValue5 ^ 2112705371) - num15;
                    sb.Append((char)value5).Append((char)(value5 >> 0x10));
                    value5 = 1038920527 - initValue5 ^ num15;
                    sb.Append((char)value5).Append((char)(value5 >> 0x10));
                    value5 = (2106676059 ^ initValue5) - num15;
                    sb.Append((char)value5).Append((char)(value5 >> 0x10));
                    value5 = 443609309 - initValue5 + num15;
                    sb.Append((char)value5).Append((char)(value5 >> 0x10));
                    value5 = initValue5 ^ 1033589550 ^ num15;
                    sb.Append((char)value5).Append((char)(value5 >> 0x10));
                    value5 = 2113383253 - initValue5 - num15;
                    sb.Append((char)(value5 >> 0x10)).Append((char)value5);
                    Stream resourceStream = executingAssembly3.GetManifestResourceStream(sb.ToString());
                    int a = 1;
                    StackTrace stackTrace = new StackTrace(a, false);
                    deserializerMode ^= 93328998 + initValue5 ^ num15 | a;
                    a--;
                    StackFrame frm = stackTrace.GetFrame(a);
                    MethodBase topMethod = frm == null ? null : frm.GetMethod();
                    deserializerMode ^= a + (1575783378 - initValue5 - num15);
                    Type topDeclaringType = topMethod == null ? null : topMethod.DeclaringType;
                    if (frm == null)
                        deserializerMode ^= 93247353 + initValue5 ^ num15;
                    bool singleThreaded = topDeclaringType == typeof(RuntimeMethodHandle);
                    deserializerMode ^= -93335180 - initValue5 + num15;
                    if (!singleThreaded)
                    {
                        singleThreaded = topDeclaringType == null;
                        if (singleThreaded)
                            deserializerMode ^= initValue5 + 93247385 ^ num15;
                    }
                    if (singleThreaded == (stackTrace != null))
                        deserializerMode = 32 ^ deserializerMode;
                    deserializerMode ^= -93328838 - initValue5 + num15 | 1 + a;
                    deserializerStream = new SemiNetBinaryReader(resourceStream);
                    short value6 = (short)(deserializerStream.ReadInt16() ^ (short)(-~-~-~~-~((496019386 ^ initValue5) - num15)));
                    if (value6 == 0)
                    {
                        deserializerDataLength = (short)(deserializerStream.ReadInt16() ^ (short)(-~-~~-(-~~(initValue5 + -1575815364 + num15))));
                    }
                    else
                    {
                        deserializerData = deserializerStream.ReadBytes(value6);
                    }
                    callingAssembly = currentAssembly;
                    AssemblyName assemblyName;
                    try
                    {
                        assemblyName = callingAssembly.GetName();
                    }
                    catch
                    {
                        assemblyName = new AssemblyName(callingAssembly.FullName);
                    }
                    deserializerKeyData = assemblyName.GetPublicKeyToken();
                    if (deserializerKeyData != null && deserializerKeyData.Length == 0)
                        deserializerKeyData = null;
                    deserializedTag = deserializerIndex;
                    deserializerIndex = 0;
                    long seed3 = f.bm();
                    deserializedTag ^= (int)seed3;
                    deserializedTag ^= 1218664286 - initValue5 ^ num15;
                    deserializedTag ^= (initValue5 ^ -112201273) + num15;
                    deserializedTag ^= -~-~~-(-~~(-244451178 + initValue5 - num15));
                    deserializerPosition = deserializedTag;
                    deserializerMode = deserializerMode & (1785712736 - initValue5 ^ num15) ^ (-496004266 ^ initValue5) + num15;
                    if (((int)assemblyMode & -~~-~-~-(-~~(1575783232 - initValue5 - num15))) == 0)
                        deserializerMode = (-496213912 ^ initValue5) + num15;
                }
                else
                {
                    deserializedTag = deserializerPosition;
                }
                if (deserializerMode == 1575827212 - initValue5 - num15)
                {
                    char[] chars = new char[3];
                    chars[0] = (char)(initValue5 + 93335380 ^ num15);
                    chars[1] = '0';
                    chars[2] = (char)(1575783338 - initValue5 - num15);
                    return new string(chars);
                }
                int secondStagePosition = num ^ (initValue5 + 998116216 ^ num15) ^ deserializedTag;
                secondStagePosition ^= (-1337267610 ^ initValue5) - num15;
                deserializerStream.GetStream().Position = secondStagePosition;
                if (deserializerData != null)
                {
                    rentedBuffer = deserializerData;
                }
                else
                {
                    short checkLength;
                    if (deserializerDataLength == -1)
                        checkLength = (short)(deserializerStream.ReadInt16() ^ -93345915 - initValue5 + num15 ^ secondStagePosition);
                    else
                        checkLength = deserializerDataLength;
                    if (checkLength == 0)
                    {
                        rentedBuffer = null;
                    }
                    else
                    {
                        rentedBuffer = deserializerStream.ReadBytes(checkLength);
                        for (int blockIndex = 0; blockIndex != rentedBuffer.Length; blockIndex++)
                            rentedBuffer[blockIndex] ^= (byte)(deserializerPosition >> ((3 & blockIndex) << 3));
                    }
                }
                len = deserializerStream.ReadInt32() ^ secondStagePosition ^ ~-~-(-~-~~-~(-1782201469 ^ initValue5 ^ num15)) ^ deserializedTag;
                if (len != -93335342 - initValue5 + num15)
                    break;
                byte[] blockBuffer = deserializerStream.ReadBytes(4);
                num = initValue5 + 2100985467 - num15 ^ deserializedTag;
                num = (blockBuffer[2] | blockBuffer[3] << 16 | blockBuffer[0] << 8 | blockBuffer[1] << 24) ^ -num;
            }
            bool blockFlag = (len & -1645442222 - initValue5 - num15) != 0;
            bool compressed = (len & (initValue5 + -2054148308 ^ num15)) != 0;
            bool codeFlag = (len & (-1032876846 ^ initValue5) + num15) != 0;
            len &= initValue5 ^ 309300435 ^ num15;
            byte[] blockResult = u.cs(rentedBuffer, deserializerStream.ReadBytes(len));
            if ((deserializerKeyData != null) != (deserializerMode != -1574175436 + initValue5 + num15))
            {
                for (int keyIndex = 0; keyIndex < len; keyIndex++)
                {
                    byte keyData = deserializerKeyData[keyIndex & 7];
                    keyData = (byte)((keyData << 0x03) | (keyData >> 0x05));
                    blockResult[keyIndex] = (byte)(blockResult[keyIndex] ^ keyData);
                }
            }
            int check = deserializerMode - 12;
            int resultLength;
            byte[] decoded;
            if (!compressed)
            {
                resultLength = len;
                decoded = blockResult;
            }
            else
            {
                resultLength = blockResult[2] | blockResult[0] << 16 | blockResult[3] << 8 | blockResult[1] << 24;
                decoded = new byte[resultLength];
                Decode(blockResult, 4, decoded);
            }
            if (codeFlag && check == (initValue5 ^ 495516502 ^ num15))
            {
                char[] chars = new char[resultLength];
                for (int charIndex = 0; charIndex < resultLength; charIndex++)
                    chars[charIndex] = (char)decoded[charIndex];
                result = new string(chars);
            }
            else
            {
                result = Encoding.Unicode.GetString(decoded, 0, decoded.Length);
            }
            check += 93335467 + initValue5 - num15 + (check & 3) << 5;
            if (check != (-495708856 ^ initValue5) + num15)
            {
                int index = num + len ^ 1576719818 - initValue5 - num15 ^ check & (93334047 + initValue5 ^ num15);
                StringBuilder sb = new StringBuilder();
                int value7 = (initValue5 ^ -496005878) + num15;
                sb.Append((char)(byte)value7);
                result = index.ToString(sb.ToString());
            }
            if (!blockFlag)
            {
                result = string.Intern(result);
                deserializerPool.Add(num, result);
                if (deserializerPool.Count == 1575783321 - initValue5 - num15)
                {
                    deserializerStream.Close();
                    deserializerStream = null;
                    deserializerKeyData = null;
                    deserializerData = null;
                }
            }
        }
        return result;
    }
}
