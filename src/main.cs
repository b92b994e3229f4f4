/*
 * Holds a whole binary file in a byte buffer and edits it in place, then writes the buffer back to
 * disk on Save. Load opens the file, copies its bytes into the buffer, and writes a ".bak" copy.
 * The offset-based read and write methods move both streams to the offset, then call the reader or
 * writer that share one memory stream, and swallow errors. Patch counts any write made through
 * TriggerChange, so its Save only touches disk when there are edits. Load must come first, because
 * the accessors throw when no file is open.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace EbenezerClientEditor
{
    class myFile
    {
        private const string FILE_NOT_LOADED = "File not loaded. File needs to be loaded before attempting to read/write to it.";
        private const int MAX_STRING_LENGTH = 512;

        private string m_filename;
        private FileStream m_fileStream;
        private BinaryWriter m_binaryWriter;
        private BinaryReader m_binaryReader;

        private MemoryStream m_memoryStream;
        private byte[] m_file;

        //load/save
        public virtual bool Load(string filename)
        {
            if (!File.Exists(filename))
                return false;

            // Reloading on the same object first closes the previous file's reader, writer and
            // stream.
            if (m_fileStream != null)
                Unload();

            m_filename = filename;

            try
            {
                // The handle stays open after loading, so Save can later overwrite the same file
                // through it.
                m_fileStream = new FileStream(filename, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite);

                m_file = new byte[m_fileStream.Length];
                m_fileStream.Read(m_file, 0, (int)m_fileStream.Length);
                // The memory stream wraps the fixed-size buffer, so writes past the loaded length
                // throw and the file size never changes. Latin-1 keeps one byte per character, so
                // max_length counts bytes too.
                m_memoryStream = new MemoryStream(m_file);
                Encoding latin1 = Encoding.GetEncoding("iso-8859-1");
                m_binaryWriter = new BinaryWriter(m_memoryStream, latin1);

                //read from the buffer, so unsaved writes are read back
                m_binaryReader = new BinaryReader(m_memoryStream, latin1);
            }
            catch (Exception)
            {
                // A failure partway through tears down whatever was opened and reports false.
                Unload();
                return false;
            }

            // Each successful Load overwrites "<filename>.bak" with the bytes just read, before
            // any edit.
            Backup();
            return true;
        }

        public virtual void Save(string filename = "")
        {
            // A different non-empty name goes through SaveAs; an empty or equal name rewrites the
            // open file from offset 0.
            if (filename.Length > 0 && !filename.Equals(m_filename))
            {
                SaveAs(filename);
                return;
            }

            Seek(0);
            m_fileStream.Write(m_file, 0, m_file.Length);
            m_fileStream.Flush();
        }

        protected virtual void SaveAs(string filename)
        {
            BOF(); //beginning of file

            FileStream newFile = new FileStream(filename, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite);
            newFile.Write(m_file, 0, m_file.Length);
            newFile.Close();

            // Unload and Load are virtual, so in a Patch they reset its flags, make the new file
            // the open one and write a fresh backup for it.
            Unload();
            if (!Load(filename))
                throw new Exception(FILE_NOT_LOADED);
        }

        protected virtual void Backup()
        {
            BOF();

            try
            {
                FileStream newFile = new FileStream(m_filename+".bak", System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite);
                // The reader sits on the memory stream, so this copies the loaded buffer from
                // position 0 (set by BOF). Errors, including a failure to create the .bak file,
                // are ignored.
                byte[] backup = m_binaryReader.ReadBytes((int)m_fileStream.Length);
                newFile.Write(backup, 0, backup.Length);
                newFile.Close();
            }
            catch
            {
            }
        }

        public bool isLoaded()
        {
            return m_fileStream != null;
        }

        /// <summary>
        /// Throws instead of returning false, so every caller's early-return branch ends in an
        /// exception when nothing is loaded.
        /// </summary>
        private bool checkIfLoaded()
        {
            if (isLoaded())
                return true;
            else
                throw new Exception(FILE_NOT_LOADED);
        }

        //////////////

        //seekers (file position)
        public virtual void Seek(int offset)
        {
            if (!isLoaded())
                return;

            // Both positions move together; reads and writes use the memory stream, and only
            // Save's write uses the file position.
            m_fileStream.Seek(offset, System.IO.SeekOrigin.Begin);
            m_memoryStream.Seek(offset, System.IO.SeekOrigin.Begin);
        }

        public virtual void BOF()
        {
            if (!isLoaded())
                return;

            m_fileStream.Seek(0, System.IO.SeekOrigin.Begin);
            m_memoryStream.Seek(0, System.IO.SeekOrigin.Begin);
        }

        public virtual void EOF()
        {
            if (!isLoaded())
                return;

            m_fileStream.Seek(0, System.IO.SeekOrigin.End);
            m_memoryStream.Seek(0, System.IO.SeekOrigin.End);
        }

        /// <summary>
        /// A no-op hook that the write methods call after a successful write. Patch overrides it to
        /// mark unsaved edits.
        /// </summary>
        public virtual void TriggerChange()
        {
        }

        //////////////

        //readers
        public string ReadString(int offset, int max_length = MAX_STRING_LENGTH)
        {
            String value = "";

            if (!checkIfLoaded())
                return value;

            Seek(offset);
            // Reads up to max_length characters; it can return fewer near the end of the buffer.
            char[] chars = m_binaryReader.ReadChars(max_length);

            for (int i = 0; i < max_length && i < chars.Length; i++)
            {
                // Stops at the first zero byte. For example, the bytes "ABC\0xyz" with max_length
                // 5 give "ABC".
                if (chars[i] == 0x00)
                    break;
                value += chars[i];
            }

            return value;
        }

        //////////////

        //string writer
        public myFile WriteString(int offset, string val, int max_length)
        {
            if (!checkIfLoaded())
                return this;

            // Fields are fixed width. A longer value is cut, and a shorter one is padded below
            // with zero bytes, so "Hi" with max_length 4 writes 'H', 'i', 0, 0.
            if (val.Length > max_length)
                val = val.Substring(0, max_length);

            Seek(offset);
            char[] text = val.ToCharArray();

            try
            {
                m_binaryWriter.Write(text, 0, text.Length);
                // Runs before the padding, so the edit is recorded even if padding later fails.
                TriggerChange();

                for (int i = text.Length; i < max_length; i++)
                {
                    m_binaryWriter.Write((byte)0x00);
                }
            }
            catch
            { }

            return this;
        }

        //////////////

        //normal reading
        public T Read<T>(int offset)
        {
            T temp = default(T);

            if (!checkIfLoaded())
                return temp;

            Seek(offset);
            try
            {
                // Picks the reader method by type name, so int (Int32) calls ReadInt32. A type
                // with no such method, or a read past the end, returns default(T).
                temp = (T)typeof(BinaryReader).GetMethod("Read" + typeof(T).Name).Invoke(m_binaryReader, null);
            }
            catch
            { }

            return temp;
        }

        //read 64-bit integer.
        public long ReadLong(int offset, int offset2)
        {
            long temp = 0;

            if (!checkIfLoaded())
                return temp;

            try
            {
                Seek(offset);
                uint r1 = m_binaryReader.ReadUInt32();

                Seek(offset2);
                uint r2 = m_binaryReader.ReadUInt32();

                // The dword at offset is the high half and the one at offset2 the low half. For
                // example, r1=1 and r2=2 give 0x100000002 = 4294967298.
                temp = ((long)r1) << 32 | r2;
            }
            catch
            { }

            return temp;
        }

        //normal writing
        public myFile Write<T>(int offset, T val)
        {
            if (!checkIfLoaded())
                return this;

            Seek(offset);
            try
            {
                // Picks the Write overload with exactly parameter type T, such as Write(byte) for
                // a byte. If none matches, the Invoke throws, the error is caught, and nothing is
                // written or flagged.
                typeof(BinaryWriter).GetMethod("Write", new Type[] { typeof(T) }).Invoke(m_binaryWriter, new object[] { val });
                TriggerChange();
            }
            catch
            { }

            return this;
        }

        //write 64-bit integer.
        public myFile WriteLong(int offset, int offset2, long val)
        {
            if (!checkIfLoaded())
                return this;

            // Splits val to mirror ReadLong. 4294967298 gives higher=1, written at offset, and
            // lower=2, written at offset2.
            uint lower = ((uint)val);
            uint higher = ((uint)(val >> 32));

            try
            {
                //high
                Seek(offset);
                m_binaryWriter.Write(higher);
                TriggerChange();

                //low
                Seek(offset2);
                m_binaryWriter.Write(lower);
            }
            catch
            { }

            return this;
        }

        public virtual void Unload()
        {
            try
            {
                // Closing the reader also closes the memory stream under it.
                m_binaryReader.Close();
                // If nothing was ever loaded, the first Close throws, the catch swallows it, and
                // the fields stay as they were.
                m_binaryWriter.Close();
                m_fileStream.Close();
                m_binaryReader = null;
                m_binaryWriter = null;
                m_fileStream = null;
            }
            catch
            { }
        }

        /// <summary>
        /// The finalizer releases the file handle even when Unload was never called.
        /// </summary>
        ~myFile()
        {
            Unload();
        }
    }

    class Patch : myFile
    {
        bool m_loaded;
        bool m_changed;

        public override bool Load(string filename)
        {
            return m_loaded = base.Load(filename);
        }

        public override void Save(string filename = "")
        {
            // Writes only when TriggerChange has fired since the last save. The flag is cleared
            // either way.
            if (isLoaded() && needsSaving())
                base.Save(filename);

            m_changed = false;
        }

        public bool needsSaving()
        {
            return isLoaded() && m_changed;
        }

        public override void TriggerChange()
        {
            m_changed = true;
        }

        public override void Unload()
        {
            base.Unload();
            // Clears both flags, including when base.SaveAs reloads under a new name.
            m_loaded = m_changed = false;
        }
    }
}
