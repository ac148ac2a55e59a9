/*
 * Keeps a typed password only in a SecureString, together with a bit-strength watcher, while the
 * visible TextBox shows one placeholder character per password character. Key handling works in
 * two stages: IsInputChar and IsInputKey apply each edit to the SecureString and the watcher at
 * the caret index, and ProcessKeyMessage then lets the base TextBox handle the key only when the
 * _displayChar flag allows it. Paste goes through a clipboard reader that copies the clipboard
 * text, inserts it, erases the copy and empties the clipboard. Hashes are computed by a SHA-256
 * implementation that reads the SecureString directly. A separate helper derives a character-set
 * size and an estimated bit strength from the kinds of characters present.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using LanraTro.Hash;
using LanraTro.BitStrength;
using LanraTro.Clipboard;
using AbFlexTrans;

namespace LanraTro
{
    /// <summary>
    /// TextBox, die das Passwort nur als SecureString hält und Platzhalterzeichen anzeigt.
    /// </summary>
    public class SecureTextBox : TextBox
    {
        /// <summary>
        /// Set only by UpdateLanguage; the Delete error message in IsInputKey reads it, so
        /// UpdateLanguage has to be called before that branch can run.
        /// </summary>
        private LanguageInfo languageInfo;
        /// <summary>
        /// When false, the next key message is reported as handled without reaching the base
        /// TextBox, so a character already stored in the SecureString is not also typed into the
        /// visible Text. ProcessKeyMessage then sets it back to true.
        /// </summary>
        private bool _displayChar;
        private IContainer components;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem einfügenToolStripMenuItem;

        /// <summary>
        /// Delegate für gedrückte Sondertasten.
        /// </summary>
        public delegate void KeyPressedDelegate();

        /// <summary>
        /// Wird ausgelöst, wenn Tab gedrückt wurde.
        /// </summary>
        public event KeyPressedDelegate tabKeyPressedEvent;

        /// <summary>
        /// Wird ausgelöst, wenn Enter gedrückt wurde.
        /// </summary>
        public event KeyPressedDelegate enterKeyPressedEvent;

        /// <summary>
        /// Holds the real password. The password and the watcher are always edited together at the
        /// same index, and Text only ever holds PasswordChar repeated Length times.
        /// </summary>
        private SecureString securePassword = new SecureString();
        private SecureBitStrengthWatcher bitStrengthWatcher = new SecureBitStrengthWatcher();

        /// <summary>
        /// Constructor.
        /// </summary>
        public SecureTextBox()
        {
            InitializeComponent();
            // Placeholder for each stored character; SetVisiblePasswordChars builds Text from it.
            PasswordChar = '*';
        }

        /// <summary>
        /// Setzt die Texte in der gewählten Sprache.
        /// </summary>
        /// <param name="languageInfo">Sprachinformationen</param>
        public void UpdateLanguage(LanguageInfo languageInfo)
        {
            this.languageInfo = languageInfo;
            einfügenToolStripMenuItem.Text = languageInfo.GetEntry("LanraTro.Paste");
        }

        /// <summary>
        /// Das eingegebene Passwort als SecureString.
        /// </summary>
        public SecureString SecureText
        {
            get
            {
                return securePassword;
            }
            set
            {
                // Replaces the stored reference only; the watcher and the visible Text are left as
                // they were.
                securePassword = value;
            }
        }

        /// <summary>
        /// Länge des Passworts.
        /// </summary>
        public int Length
        {
            get
            {
                return securePassword.Length;
            }
        }

        /// <summary>
        /// BitStrengthWatcher to control complexity of password.
        /// </summary>
        public SecureBitStrengthWatcher BitStrengthWatcher
        {
            get
            {
                return bitStrengthWatcher;
            }
        }

        protected override bool ProcessKeyMessage(ref Message m)
        {
            // Swallows exactly one key message after IsInputChar has stored a character or handled
            // a paste, then resets the flag.
            if (_displayChar)
            {
                return base.ProcessKeyMessage(ref m);
            }
            _displayChar = true;
            return true;
        }

        protected override bool IsInputChar(char charCode)
        {
            // The caret index is taken before any selected characters are removed, because the
            // visible Text and its selection are not updated until SetVisiblePasswordChars runs.
            int cursorPosition = this.SelectionStart;
            bool isInputChar = base.IsInputChar(charCode);

            if (isInputChar)
            {
                // Printable characters are stored here; control characters and lone surrogate
                // halves go to the switch below.
                if (!char.IsControl(charCode) && !char.IsHighSurrogate(charCode) && !char.IsLowSurrogate(charCode))
                {
                    //markierten Text entfernen
                    if (this.SelectionLength > 0)
                    {
                        // Removing at the same index SelectionLength times deletes the whole
                        // selection, because each removal shifts the rest left. For "abcde" with
                        // b..d selected (start 1, length 3) this leaves "ae".
                        for (int i = 0; i < this.SelectionLength; i++)
                        {
                            bitStrengthWatcher.RemoveAt(this.SelectionStart);
                            securePassword.RemoveAt(this.SelectionStart);
                        }
                    }

                    // A caret at the end appends; anywhere else inserts and shifts later
                    // characters right.
                    if (cursorPosition == securePassword.Length)
                    {
                        bitStrengthWatcher.AppendChar(charCode);
                        securePassword.AppendChar(charCode);
                    }
                    else
                    {
                        bitStrengthWatcher.InsertAt(cursorPosition, charCode);
                        securePassword.InsertAt(cursorPosition, charCode);
                    }

                    // Rewriting Text moves the caret, so it is put back one past the new
                    // character; clearing the flag makes ProcessKeyMessage drop the original key
                    // message.
                    SetVisiblePasswordChars();
                    _displayChar = false;
                    cursorPosition++;
                    this.SelectionStart = cursorPosition;
                }
                else
                {
                    // Tab and Enter raise their events when a handler is attached.
                    switch (charCode)
                    {
                        case '\t':
                            if (tabKeyPressedEvent != null)
                            {
                                tabKeyPressedEvent();
                            }
                            break;
                        case '\r':
                            if (enterKeyPressedEvent != null)
                            {
                                enterKeyPressedEvent();
                            }
                            break;
                        case '\b':
                            // Without a selection, the character before the caret is removed
                            // (caret 3 in "abcd" removes "c"). With a selection, the selected
                            // range is removed.
                            if (this.SelectionLength == 0 && cursorPosition > 0)
                            {
                                cursorPosition--;
                                bitStrengthWatcher.RemoveAt(cursorPosition);
                                securePassword.RemoveAt(cursorPosition);
                            }
                            else if (this.SelectionLength > 0)
                            {
                                for (int i = 0; i < this.SelectionLength; i++)
                                {
                                    bitStrengthWatcher.RemoveAt(this.SelectionStart);
                                    securePassword.RemoveAt(this.SelectionStart);
                                }
                            }
                            // The base TextBox is allowed to process the Backspace itself, so it
                            // deletes the matching placeholders from the visible Text.
                            _displayChar = true;
                            break;
                        // Ctrl+V arrives as this control character; the paste is done by hand and
                        // the key is then swallowed, so the base TextBox does not paste the plain
                        // text.
                        case '\u0016':
                            //Strg+V
                            PasteInClipboardString();
                            _displayChar = false;
                            break;
                    }
                }
            }
            else
            {
                // Characters the base class does not treat as input are passed on normally.
                _displayChar = true;
            }

            return isInputChar;
        }

        /// <summary>
        /// Fügt den Text aus der Zwischenablage ein und leert danach die Zwischenablage.
        /// </summary>
        public void PasteInClipboardString()
        {
            // Calls follow a fixed order: open, check for Unicode text, snapshot, read, erase the
            // snapshot, empty the clipboard. Closing happens in the finally block, so the
            // clipboard is released even if a step throws.
            SecureClipboardReader clipboardReader = new SecureClipboardReaderCOM();
            try
            {
                clipboardReader.OpenClipboard_();
                if (clipboardReader.IsTextInClipboard())
                {
                    clipboardReader.MakeSnapshotOfClipboard();
                    if (clipboardReader.GetLength() > 0)
                    {
                        // The final caret position is computed from the selection start before the
                        // selection is removed. For example, pasting 3 characters at start 2 puts
                        // the caret at 5.
                        int newCursorPosition = this.SelectionStart + clipboardReader.GetLength();

                        if (this.SelectionLength > 0)
                        {
                            for (int i = 0; i < this.SelectionLength; i++)
                            {
                                bitStrengthWatcher.RemoveAt(this.SelectionStart);
                                securePassword.RemoveAt(this.SelectionStart);
                            }
                        }

                        // Inserting from the last character to the first at one fixed index keeps
                        // the original order. Pasting "ab" at index 2 of "xy" gives "xyb" and then
                        // "xyab".
                        for (int i = clipboardReader.GetLength() - 1; i >= 0; i--)
                        {
                            char c = clipboardReader.GetChar(i);
                            bitStrengthWatcher.InsertAt(this.SelectionStart, c);
                            securePassword.InsertAt(this.SelectionStart, c);
                        }

                        SetVisiblePasswordChars();
                        // Text is rebuilt first so the caret can be placed inside the new, longer
                        // placeholder string.
                        this.SelectionStart = newCursorPosition;
                        clipboardReader.EraseSnapshot();
                        clipboardReader.ClearClipboard();
                    }
                }
            }
            finally
            {
                // Runs on success, on an empty or non-text clipboard, and on exceptions alike.
                clipboardReader.CloseClipboard_();
            }
        }

        protected override bool IsInputKey(Keys keyData)
        {
            // Only the plain Delete key is matched. The password is adjusted here before the base
            // TextBox deletes the matching placeholders from Text.
            if (keyData == Keys.Delete)
            {
                // A selection covering the whole password clears both stores at once; this also
                // applies to an empty selection on an empty password.
                if (this.SelectionLength == securePassword.Length)
                {
                    bitStrengthWatcher.Clear();
                    securePassword.Clear();
                }
                else if (this.SelectionLength > 0)
                {
                    for (int i = 0; i < this.SelectionLength; i++)
                    {
                        // Stops removing once the selection runs past the stored characters, and
                        // shows the localized error a single time.
                        if (this.SelectionStart < securePassword.Length)
                        {
                            bitStrengthWatcher.RemoveAt(this.SelectionStart);
                            securePassword.RemoveAt(this.SelectionStart);
                        }
                        else
                        {
                            MessageBox.Show(languageInfo.GetEntry("LanraTro.DeleteError"), languageInfo.GetEntry("LanraTro.DeleteErrorTitle"), MessageBoxButtons.OK);
                            break;
                        }
                    }
                }
                else if (this.SelectionStart < securePassword.Length)
                {
                    bitStrengthWatcher.RemoveAt(this.SelectionStart);
                    securePassword.RemoveAt(this.SelectionStart);
                }
            }
            // Every key is reported as an input key, so the control receives keys such as Tab and
            // the arrow keys instead of letting the form handle them.
            return true;
        }

        /// <summary>
        /// Gibt den SHA256-Hash des Passworts als Base64 zurück.
        /// </summary>
        public string GetPasswordHash()
        {
            // Hashes the stored characters as UTF-16; see GetSecureSHA256HashAsBase64 for how the
            // text result is built.
            return GetSecureSHA256HashAsBase64(securePassword);
        }

        /// <summary>
        /// Gibt den SHA256-Hash des kleingeschriebenen Passworts als Base64 zurück.
        /// </summary>
        public string GetLowCharacterHash()
        {
            // Lower-cases a copy of the password first, so passwords that differ only in case give
            // the same result.
            return GetSecureSHA256HashAsBase64(LowCharacterSecureString());
        }

        /// <summary>
        /// Löscht das Passwort.
        /// </summary>
        public void ClearPassword()
        {
            securePassword.Clear();
            bitStrengthWatcher.Clear();
            SetVisiblePasswordChars();
        }

        private void SetVisiblePasswordChars()
        {
            // For example, a 5-character password shows as "*****"; the real characters never
            // reach Text.
            this.Text = new string(PasswordChar, securePassword.Length);
        }

        /// <summary>
        /// Setzt das Passwort aus einem String.
        /// </summary>
        /// <param name="text">Passwort</param>
        public void SetString(string text)
        {
            // Both stores are cleared before the characters are added, so the result contains only
            // the given text.
            bitStrengthWatcher.Clear();
            securePassword.Clear();
            foreach (char c in text)
            {
                bitStrengthWatcher.AppendChar(c);
                securePassword.AppendChar(c);
            }
            SetVisiblePasswordChars();
        }

        /// <summary>
        /// Fügt ein Zeichen am Ende hinzu.
        /// </summary>
        /// <param name="c">Das Zeichen, das hinzugefügt wird.</param>
        public void AppendChar(char c)
        {
            bitStrengthWatcher.AppendChar(c);
            securePassword.AppendChar(c);
            SetVisiblePasswordChars();
        }

        /// <summary>
        /// Entfernt das letzte Zeichen.
        /// </summary>
        public void RemoveLastChar()
        {
            // The SecureString is only shortened when it is not empty; Text is rebuilt either way.
            bitStrengthWatcher.RemoveLast();
            if (securePassword.Length > 0)
            {
                securePassword.RemoveAt(securePassword.Length - 1);
            }
            SetVisiblePasswordChars();
        }

        /// <summary>
        /// Übernimmt einen SecureString und optional den zugehörigen BitStrengthWatcher.
        /// </summary>
        public void SetSecureString(SecureString secureString, SecureBitStrengthWatcher bitStrengthWatcher)
        {
            // The old contents are cleared, and the passed SecureString is then used by reference.
            // The watcher is replaced only when one is given; otherwise the cleared current
            // watcher is kept.
            this.bitStrengthWatcher.Clear();
            securePassword.Clear();
            securePassword = secureString;
            if (bitStrengthWatcher != null)
            {
                this.bitStrengthWatcher = bitStrengthWatcher;
            }
            SetVisiblePasswordChars();
        }

        /// <summary>
        /// Prüft, ob das Passwort leer ist.
        /// </summary>
        public bool IsPasswordEmpty()
        {
            // Length is never negative, so this is true exactly when the length is 0.
            return securePassword.Length <= 0;
        }

        /// <summary>
        /// Only the 32 digest bytes are used; GenerateHash's hex string is ignored. The bytes are
        /// read as 16 UTF-16 code units and turned back into bytes before Base64, the same
        /// conversion HashHelper.GetSHA256HashAsBase64 uses.
        /// </summary>
        private static string GetSecureSHA256HashAsBase64(SecureString value)
        {
            SHA256Implementation sha = new SHA256Implementation();
            sha.GenerateHash(value);
            byte[] hashBytes = sha.GenerateResultBytes();
            return EncodeTo64(Encoding.Unicode.GetString(hashBytes));
        }

        /// <summary>
        /// Gibt das Passwort in Kleinbuchstaben als neuen SecureString zurück.
        /// </summary>
        public SecureString LowCharacterSecureString()
        {
            // A new SecureString is built and returned; the stored password is left unchanged. The
            // temporary char array is zeroed afterwards.
            SecureString lowSecureString = new SecureString();
            char[] chars = SecureTextBoxHelper.GetCharArrayOfSecureString(securePassword);
            foreach (char c in chars)
            {
                // Each character is lower-cased with the current culture, and char.Parse expects
                // the result to be exactly one character.
                lowSecureString.AppendChar(char.Parse(c.ToString().ToLower()));
            }
            //Sicherheitslöschung
            Array.Clear(chars, 0, securePassword.Length);
            return lowSecureString;
        }

        /// <summary>
        /// Reverses EncodeTo64: Base64 to bytes, then the bytes read as UTF-16.
        /// </summary>
        private static string DecodeFrom64(string encodedData)
        {
            byte[] encodedDataAsBytes = Convert.FromBase64String(encodedData);
            return Encoding.Unicode.GetString(encodedDataAsBytes);
        }

        /// <summary>
        /// Encodes the string as UTF-16 little-endian and then as Base64; for example, "A" becomes
        /// the bytes 41 00 and then "QQA=".
        /// </summary>
        private static string EncodeTo64(string toEncode)
        {
            return Convert.ToBase64String(Encoding.Unicode.GetBytes(toEncode));
        }

        /// <summary>
        /// Context-menu paste takes the same path as Ctrl+V.
        /// </summary>
        private void einfügenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            PasteInClipboardString();
        }

        /// <summary>
        /// Freigeben aller verwendeten Ressourcen.
        /// </summary>
        /// <param name="disposing">true, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The control's context menu is replaced by one with a single Paste item, so pasting from
        /// the menu also goes through PasteInClipboardString.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.einfügenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.einfügenToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(103, 26);
            // 
            // einfügenToolStripMenuItem
            // 
            this.einfügenToolStripMenuItem.Name = "einfügenToolStripMenuItem";
            this.einfügenToolStripMenuItem.Size = new System.Drawing.Size(102, 22);
            this.einfügenToolStripMenuItem.Text = "Paste";
            this.einfügenToolStripMenuItem.Click += new System.EventHandler(this.einfügenToolStripMenuItem_Click);
            // 
            // SecureTextBox
            // 
            this.ContextMenuStrip = this.contextMenuStrip1;
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }

    /// <summary>
    /// Turns a SecureString into plain characters for callers that need them.
    /// </summary>
    public static class SecureTextBoxHelper
    {
        /// <summary>
        /// Gibt den verschlüsselten Teil zurück als String.
        /// </summary>
        /// <param name="secureString">SecureString encodiert</param>
        /// <returns></returns>
        public static String UnencryptSecureString(SecureString secureString)
        {
            // Builds a normal managed string from the characters one by one.
            StringBuilder sb = new StringBuilder();
            char[] chars = GetCharArrayOfSecureString(secureString);
            foreach (char c in chars)
            {
                sb.Append(c + "");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Die SecureString wird in ein char[] umgewandelt.
        /// </summary>
        /// <param name="secureString">SecureString</param>
        /// <returns></returns>
        public static char[] GetCharArrayOfSecureString(SecureString secureString)
        {
            // The caller owns the returned array and is expected to zero it after use, as
            // LowCharacterSecureString and GetCharsetStructOfSecureString do.
            char[] receiveStr = new char[secureString.Length];
            IntPtr pStr = IntPtr.Zero;
            try
            {
                // The SecureString is decrypted into an unmanaged BSTR, and exactly Length
                // characters are copied out of it.
                pStr = Marshal.SecureStringToBSTR(secureString);
                receiveStr = new char[secureString.Length];
                Marshal.Copy(pStr, receiveStr, 0, secureString.Length);
            }
            finally
            {
                // The unmanaged copy is zeroed and freed even if the copy fails; the pointer is
                // tested because SecureStringToBSTR may throw before it is assigned.
                if (pStr != IntPtr.Zero)
                    Marshal.ZeroFreeBSTR(pStr);
            }

            return receiveStr;
        }
    }
}

namespace LanraTro.Hash
{
    /// <summary>
    /// Klasse erzeugt Hash als String.
    /// </summary>
    public class HashHelper
    {
        /// <summary>
        /// erstellt SHA256 Hash String als base64
        /// </summary>
        /// <param name="value">string to hash</param>
        /// <returns>Den Hashwert als Base64 String</returns>
        public static string GetSHA256HashAsBase64(string value)
        {
            //value to hash
            byte[] inputBytes = System.Text.Encoding.Unicode.GetBytes(value);

            //Hash Algoritmus
            System.Security.Cryptography.SHA256Managed hash = new System.Security.Cryptography.SHA256Managed();
            // Hashes the UTF-16 bytes of a plain string with the framework SHA-256; the result has
            // the same form as SecureTextBox.GetPasswordHash.
            hash.Initialize();

            //Hash Wert
            byte[] hashByte = hash.ComputeHash(inputBytes);

            return EncodeTo64(System.Text.Encoding.Unicode.GetString(hashByte));
        }
        private static string DecodeFrom64(string encodedData)
        {
            byte[] encodedDataAsBytes
                = System.Convert.FromBase64String(encodedData);
            return System.Text.Encoding.Unicode.GetString(encodedDataAsBytes);
        }
        private static string EncodeTo64(string toEncode)
        {
            byte[] toEncodeAsBytes
                  = System.Text.Encoding.Unicode.GetBytes(toEncode);
            string returnValue
                  = System.Convert.ToBase64String(toEncodeAsBytes);
            return returnValue;
        }
    }

    /// <summary>
    /// Eigene Erzeugung des SHA256-Hash aus einem SecureString.
    /// 
    /// Codierung erfolgt mit Unicode (16 Bit pro Zeichen).
    /// </summary>
    public class SHA256Implementation : SHA256
    {
        #region Variablen
        // Initialize array of round constants:
        private uint[] K = {
                              0x428a2f98, 0x71374491, 0xb5c0fbcf, 0xe9b5dba5,
                              0x3956c25b, 0x59f111f1, 0x923f82a4, 0xab1c5ed5,
                              0xd807aa98, 0x12835b01, 0x243185be, 0x550c7dc3,
                              0x72be5d74, 0x80deb1fe, 0x9bdc06a7, 0xc19bf174,
                              0xe49b69c1, 0xefbe4786, 0x0fc19dc6, 0x240ca1cc,
                              0x2de92c6f, 0x4a7484aa, 0x5cb0a9dc, 0x76f988da,
                              0x983e5152, 0xa831c66d, 0xb00327c8, 0xbf597fc7,
                              0xc6e00bf3, 0xd5a79147, 0x06ca6351, 0x14292967,
                              0x27b70a85, 0x2e1b2138, 0x4d2c6dfc, 0x53380d13,
                              0x650a7354, 0x766a0abb, 0x81c2c92e, 0x92722c85,
                              0xa2bfe8a1, 0xa81a664b, 0xc24b8b70, 0xc76c51a3,
                              0xd192e819, 0xd6990624, 0xf40e3585, 0x106aa070,
                              0x19a4c116, 0x1e376c08, 0x2748774c, 0x34b0bcb5,
                              0x391c0cb3, 0x4ed8aa4a, 0x5b9cca4f, 0x682e6ff3,
                              0x748f82ee, 0x78a5636f, 0x84c87814, 0x8cc70208,
                              0x90befffa, 0xa4506ceb, 0xbef9a3f7, 0xc67178f2
                           };

        /// <summary>
        /// The 64-word message schedule, refilled by PrepareMessageSchedule for each 64-byte block
        /// and read by Compress.
        /// </summary>
        private uint[] W = new uint[64];

        // Initialize hash value for this chunk:
        private uint[] H;
        #endregion

        #region Hash erzeugen

        /// <summary>
        /// Den Hash aus dem SecureString erstellen.
        /// </summary>
        /// <param name="input">SecureString to Hash</param>
        /// <returns>Hash String</returns>
        public string GenerateHash(SecureString input)
        {
            //load initial hash constants:
            this.Initialize();

            // GenerateHash is the only working entry point, and it resets the state first;
            // GenerateResultBytes and GenerateResultString read the state only after it has run.
            char[] receiveStr = new char[input.Length];
            IntPtr pStr = IntPtr.Zero;
            try
            {
                // Reads the SecureString through an unmanaged BSTR in the same way as
                // SecureTextBoxHelper.GetCharArrayOfSecureString, zeroing and freeing the BSTR in
                // the finally block.
                pStr = Marshal.SecureStringToBSTR(input);
                receiveStr = new char[input.Length];
                Marshal.Copy(pStr, receiveStr, 0, input.Length);
            }
            finally
            {
                if (pStr != IntPtr.Zero)
                    Marshal.ZeroFreeBSTR(pStr);
            }

            // Each character becomes two little-endian bytes; for example, "ab" becomes 61 00 62
            // 00.
            byte[] inputArray = System.Text.Encoding.Unicode.GetBytes(receiveStr);
            // Each intermediate copy of the password is zeroed as soon as the next stage has its
            // own copy.
            Array.Clear(receiveStr, 0, receiveStr.Length);

            //Pad the input
            byte[] paddedInput = Padding(inputArray);
            Array.Clear(inputArray, 0, inputArray.Length);

            //1. Parsing
            IEnumerable<byte[]> parts = Parse(paddedInput);
            // Parse has already copied the data into separate 64-byte arrays, so clearing the
            // padded buffer does not affect the blocks.
            Array.Clear(paddedInput, 0, paddedInput.Length);

            //Process
            foreach (byte[] part in parts)
            {
                // Blocks must be processed in order because each compression adds into the running
                // state H.
                PrepareMessageSchedule(part);
                Compress();
                Array.Clear(part, 0, part.Length);
            }

            // Returns 64 uppercase hex digits; the same state is still available to
            // GenerateResultBytes.
            return GenerateResultString();
        }

        /// <summary>
        /// Hash Statuswert auf Initialwert setzen.
        /// </summary>
        public override void Initialize()
        {
            // Sets the eight-word starting state; calling it discards any earlier result.
            H = new uint[] {0x6a09e667, 0xbb67ae85, 0x3c6ef372, 0xa54ff53a,
                            0x510e527f, 0x9b05688c, 0x1f83d9ab, 0x5be0cd19};
        }
        
        /// <summary>
        /// Not supported, use 
        /// GenerateHash(SecureString input)
        /// </summary>
        /// <param name="array"></param>
        /// <param name="ibStart"></param>
        /// <param name="cbSize"></param>
        protected override void HashCore(byte[] array, int ibStart, int cbSize)
        {
            // The base HashAlgorithm entry points such as ComputeHash reach this and throw, so
            // hashing only works through GenerateHash.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Not supported, use
        /// GenerateHash(SecureString input)
        /// </summary>
        /// <returns></returns>
        protected override byte[] HashFinal()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Gets a string and returns the equivalent sequence of bytes.
        /// </summary>
        /// <param name="input">The input string.</param>
        /// <returns>Bytes</returns>
        private byte[] GetBytes(String input)
        {
            //the UnicodeEncoding class takes a string and returns
            //a sequence of bytes
            return (new UnicodeEncoding()).GetBytes(input);
        }
        #endregion

        #region Step 1
        /// <summary>
        /// Gets an array of bytes and returns its padded version.
        /// </summary>
        /// <param name="inputArray">An array of bytes</param>
        /// <returns>Padded bytes</returns>
        private byte[] Padding(byte[] inputArray)
        {
            /*The formulas below will give a value between 1-64 that is used to determine the amount of 
             * padding bytes that need to be attached to the end of the input. 
             * It is determined by the length of the input.*/
            int howManyMoreChunks = inputArray.Length / 64;
            // Padding brings the length to 56 bytes past a multiple of 64, and the 8-byte bit
            // length fills the block. With 10 input bytes the padding is 46 and the total is 64;
            // with 60 bytes the padding is 60 and the total is 128.
            int howMuchPadding;

            // An input with 56 or more bytes in its last block has no room for the 8-byte length,
            // so the padding spills into one more block.
            if (inputArray.Length < 56 + 64 * howManyMoreChunks)
            {
                howMuchPadding = 56 + 64 * howManyMoreChunks - inputArray.Length;
            }
            else
            {
                howMuchPadding = 120 + 64 * howManyMoreChunks - inputArray.Length;
            }

            // The padding buffer starts with the 0x80 marker byte, is zero in between, and ends
            // with the 8-byte big-endian length.
            byte[] formatter = new byte[howMuchPadding + 8];

            formatter[0] = 128;                         // appending 1 to the end resulting in 10000000 in binary (1 byte+). 

            // The length is stored in bits, so 10 bytes give 80.
            long num = inputArray.Length << 3;          // the amount of bits that the padding should be simulated as (for the last 64 bits). 
            //It is equal to the length of the binary equivalent to the string. 

            // This block appends the last 64 bits to the string. This is 1:1 at this point, 1 represents 8 bits.
            formatter[howMuchPadding++] = (byte)(num >> 56);
            // The bytes are written most significant first, and howMuchPadding ends on the last
            // byte of the buffer.
            formatter[howMuchPadding++] = (byte)(num >> 48);
            formatter[howMuchPadding++] = (byte)(num >> 40);
            formatter[howMuchPadding++] = (byte)(num >> 32);
            formatter[howMuchPadding++] = (byte)(num >> 24);
            formatter[howMuchPadding++] = (byte)(num >> 16);
            formatter[howMuchPadding++] = (byte)(num >> 8);
            formatter[howMuchPadding] = (byte)num;

            // Converting the padded inputArray to full length. 
            //The inputArray only has the first appended bit added, the rest of the padded bits are added here.
            byte[] fullLength = new byte[inputArray.Length + howMuchPadding + 1];

            // The total is input length + howMuchPadding + 1, which is always a multiple of 64.
            Array.Copy(inputArray, 0, fullLength, 0, inputArray.Length);
            Array.Copy(formatter, 0, fullLength, inputArray.Length, formatter.Length);

            return fullLength;

        }
        #endregion

        #region Step 2
        /// <summary>
        /// Pars the input in 64-byte blocks
        /// </summary>
        /// <param name="inputArray">An array of all bytes to pars.</param>
        /// <returns>a sequence of 64-byte length array</returns>
        private IEnumerable<byte[]> Parse(byte[] inputArray)
        {
            // The padded length is a multiple of 64, so every copy reads a full 64 bytes.
            IList<byte[]> parts = new List<byte[]>();
            //if input hash is more than 64 bytes, split it into 64 byte chunks
            for (int i = 0; i < inputArray.Length; i += 64)
            {
                byte[] part = new byte[64];
                //copy 64 bytes from the input array
                Array.Copy(inputArray, i, part, 0, 64);
                parts.Add(part);
            }
            return parts;
        }
        #endregion

        #region Step 3

        /// <summary>
        /// The first 16 words are read big-endian from the block, and words 16 to 63 are derived
        /// from earlier words.
        /// </summary>
        private void PrepareMessageSchedule(byte[] messageBlock)
        {
            //initializes the working array with 16 inputs
            int currentIndexMessageBlock = 0;
            for (int j = 0; j < 16; j++)
            {
                // For example, the bytes 61 00 62 00 become the word 0x61006200.
                W[j] = (uint)(
                                messageBlock[currentIndexMessageBlock++] << 24 |
                                (messageBlock[currentIndexMessageBlock++] & 0xff) << 16 |
                                (messageBlock[currentIndexMessageBlock++] & 0xff) << 8 |
                                (messageBlock[currentIndexMessageBlock++] & 0xff)
                            );
            }

            //Fills the rest of array
            for (int j = 16; j < 64; j++)
            {
                // The uint additions wrap modulo 2^32 in the default unchecked context, as the
                // algorithm requires.
                W[j] = Sigma1(W[j - 2]) + W[j - 7] + Sigma0(W[j - 15]) + W[j - 16];
            }
        }
        #endregion

        #region Step 4

        /// <summary>
        /// Runs 64 rounds over working copies of the state, then adds the results back into H, so
        /// the state carries over to the next block.
        /// </summary>
        private void Compress()
        {
            // message chunk initialization
            uint a = H[0];
            uint b = H[1];
            uint c = H[2];
            uint d = H[3];
            uint e = H[4];
            uint f = H[5];
            uint g = H[6];
            uint h = H[7];

            // Compression
            uint t1, t2;
            // Each round mixes in one round constant and one schedule word with the same index.
            for (int i = 0; i < 64; i++)
            {
                t1 = h + Sum1(e) + Ch(e, f, g) + K[i] + W[i];
                t2 = Sum0(a) + Maj(a, b, c);
                h = g;
                g = f;
                f = e;
                e = d + t1;
                d = c;
                c = b;
                b = a;
                a = t1 + t2;
            }

            // Computing hash value
            H[0] = H[0] + a;
            H[1] = H[1] + b;
            H[2] = H[2] + c;
            H[3] = H[3] + d;
            H[4] = H[4] + e;
            H[5] = H[5] + f;
            H[6] = H[6] + g;
            H[7] = H[7] + h;
        }

        /// <summary>
        /// Writes each state word's bytes from the most significant down as two uppercase hex
        /// digits each, giving 64 characters.
        /// </summary>
        protected String GenerateResultString()
        {
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < 8; i++)
            {
                sb.Append(string.Format("{0:X2}", (byte)((H[i] & 0xff000000) >> 24)));
                sb.Append(string.Format("{0:X2}", (byte)((H[i] & 0x00ff0000) >> 16)));
                sb.Append(string.Format("{0:X2}", (byte)((H[i] & 0x0000ff00) >> 8)));
                sb.Append(string.Format("{0:X2}", (byte)(H[i] & 0x000000ff)));
            }

            //digest_str stores the final result of the message hash.
            return sb.ToString();
        }

        /// <summary>
        /// Returns the 32-byte digest, most significant byte of H[0] first; H is null if
        /// GenerateHash has not run.
        /// </summary>
        public byte[] GenerateResultBytes()
        {
            List<byte> returnByte = new List<byte>();

            for (int i = 0; i < 8; i++)
            {
                returnByte.Add((byte)((H[i] & 0xff000000) >> 24));
                returnByte.Add((byte)((H[i] & 0x00ff0000) >> 16));
                returnByte.Add((byte)((H[i] & 0x0000ff00) >> 8));
                returnByte.Add((byte)(H[i] & 0x000000ff));
            }

            return returnByte.ToArray();
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Rotates right by n bits; the shifts used here are 2 to 25, which stay inside the 1 to 31
        /// range the formula needs.
        /// </summary>
        private uint ROTR(int n, uint x)
        {
            return (x >> n) | (x << (32 - n));
        }
        private uint SHFR(int n, uint x)
        {
            return (x >> n);
        }
        /// <summary>
        /// Small sigma functions for the schedule: two rotations and a plain shift, so the top bits
        /// are not wrapped around.
        /// </summary>
        private uint Sigma1(uint x)
        {
            return ROTR(17, x) ^ ROTR(19, x) ^ SHFR(10, x);
        }
        private uint Sigma0(uint x)
        {
            return ROTR(7, x) ^ ROTR(18, x) ^ SHFR(3, x);
        }
        /// <summary>
        /// Large sigma functions used in the compression rounds.
        /// </summary>
        private uint Sum1(uint x)
        {
            return ROTR(6, x) ^ ROTR(11, x) ^ ROTR(25, x);
        }
        private uint Sum0(uint x)
        {
            return ROTR(2, x) ^ ROTR(13, x) ^ ROTR(22, x);
        }
        /// <summary>
        /// Takes each bit from f where e is 1 and from g where e is 0.
        /// </summary>
        private uint Ch(uint e, uint f, uint g)
        {
            uint first = e & f;
            uint two = ~e & g;
            return first ^ two;
        }
        /// <summary>
        /// Each bit is the majority of the three input bits.
        /// </summary>
        private uint Maj(uint a, uint b, uint c)
        {
            uint first = a & b;
            uint two = a & c;
            uint three = b & c;
            return first ^ two ^ three;
        }
        #endregion
    }
}

namespace LanraTro.Clipboard
{
    /// <summary>
    /// The order of calls that PasteInClipboardString relies on: open, check, snapshot, read length
    /// and characters, erase, clear, close.
    /// </summary>
    public abstract class SecureClipboardReader
    {
        public abstract void OpenClipboard_();
        public abstract void MakeSnapshotOfClipboard();
        public abstract void EraseSnapshot();
        public abstract void ClearClipboard();
        public abstract void CloseClipboard_();
        public abstract bool IsTextInClipboard();
        public abstract int GetLength();
        public abstract char GetChar(int position);
    }

    /// <summary>
    /// Reads Unicode text straight from the Win32 clipboard into a private char array, so the
    /// pasted text never passes through a managed string.
    /// </summary>
    public class SecureClipboardReaderCOM : SecureClipboardReader
    {
        const uint CF_TEXT = 1;
        const uint CF_UNICODETEXT = 13;

        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern IntPtr GetClipboardData(uint uFormat);
        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern bool OpenClipboard(IntPtr hWndNewOwner);
        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern bool CloseClipboard();
        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern bool EmptyClipboard();
        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Ansi)]
        private static extern uint RegisterClipboardFormatA(
        string lpszFormat
        );
        [DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern bool IsClipboardFormatAvailable(uint format);
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr GlobalFree(IntPtr hMem);
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr GlobalLock(IntPtr hMem);
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern UInt32 GlobalSize(IntPtr hMem);
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr GlobalUnlock(IntPtr hMem);

        /// <summary>
        /// A null owner window opens the clipboard for the calling task; the later EmptyClipboard
        /// and CloseClipboard calls depend on this call having succeeded.
        /// </summary>
        public override void OpenClipboard_()
        {
            OpenClipboard(IntPtr.Zero);
        }

        private char[] clipboardChars;
        private int strLength;

        /// <summary>
        /// Copies the global memory block holding the Unicode text while it is locked, then unlocks
        /// it.
        /// </summary>
        public override void MakeSnapshotOfClipboard()
        {
            IntPtr handle = GetClipboardData(CF_UNICODETEXT);
            IntPtr hLocal = GlobalLock(handle);
            // GlobalSize returns the size of the block, which can be larger than the text, so the
            // length is taken from the first null character.
            uint size = GlobalSize(handle);
            byte[] sdata = new byte[size];
            Marshal.Copy(hLocal, sdata, 0, (int)size);
            GlobalUnlock(handle);

            clipboardChars = Encoding.Unicode.GetChars(sdata);
            // For example, a block holding a, b, c, \0 and more bytes gives strLength 3; without a
            // null, all decoded characters count.
            int terminator = Array.IndexOf(clipboardChars, '\0');
            strLength = terminator >= 0 ? terminator : clipboardChars.Length;
            // Only the raw byte copy is zeroed here; the decoded characters stay until
            // EraseSnapshot.
            Array.Clear(sdata, 0, size > 0 ? (int)size : 0);
        }

        /// <summary>
        /// Zeroes only the first strLength characters, the ones GetChar hands out.
        /// </summary>
        public override void EraseSnapshot()
        {
            Array.Clear(clipboardChars, 0, strLength);
        }

        public override void ClearClipboard()
        {
            // Removes the clipboard contents while the clipboard is still open, so the pasted text
            // does not remain there.
            EmptyClipboard();
        }

        public override void CloseClipboard_()
        {
            CloseClipboard();
        }

        public override bool IsTextInClipboard()
        {
            // Only Unicode text counts, matching the format MakeSnapshotOfClipboard reads.
            return IsClipboardFormatAvailable(CF_UNICODETEXT);
        }

        public override int GetLength()
        {
            return strLength;
        }

        /// <summary>
        /// Valid positions are 0 to GetLength() - 1 of the latest snapshot.
        /// </summary>
        public override char GetChar(int position)
        {
            return clipboardChars[position];
        }
    }
}

namespace LanraTro.BitStrength
{
    /// <summary>
    /// Estimates strength as length × log2(character-set size), where the set size adds up to 10
    /// for digits, 26 for lowercase, 26 for uppercase and 31 for special characters.
    /// </summary>
    public class BitStrength
    {
        /// <summary>
        /// Berechnung der Bit-Stärke des Passwortes anhand der von uns definierten
        /// Bedingungen.
        /// Vorsicht! CharSet kann hoch sein, berechnen mit Einzelzeichen am besten.
        /// </summary>
        public static int GetBitStrength(int length, bool containsNumbers, bool containsLowerCase, bool containsUpperCase, bool containsSpecialChars)
        {
            // For example, 8 characters mixing lowercase and digits give a set of 36, and 8 × log2
            // 36 ≈ 41.4 rounds to 41.
            int s = length;
            int char_set = 0;

            char_set += containsNumbers ? 10 : 0;
            char_set += containsLowerCase ? 26 : 0;
            char_set += containsUpperCase ? 26 : 0;
            char_set += containsSpecialChars ? 31 : 0;

            // Computes charset^length with Math.Pow first, so long passwords can overflow to
            // infinity here as well.
            int r = (int)Math.Round(Math.Log(Math.Pow(char_set, s)) / Math.Log(2), 0);
            return r;
        }

        /// <summary>
        /// SecureString to Bitstärke
        /// </summary>
        /// <param name="password"></param>
        /// <returns>Bit</returns>
        public static int GetBitStrength(SecureString password)
        {
            // Note the argument order: the set size comes first and the length second.
            int passwordlength = password.Length;
            return GetBitStrength(GetCharsetOfSecureString(password), passwordlength);
        }

        /// <summary>
        /// NIST-Passwort-Komplexität pro Zeichen in Abhängigkeit des ermittelten CharSets.
        /// </summary>
        /// <param name="charSet">zeichenanzahl bei diesem Passwort</param>
        /// <param name="passSize">Länge des Passworts</param>
        /// <returns></returns>
        public static int GetBitStrength(int charSet, int passSize)
        {
            // An empty character set leaves r at 0, so the result is 0 bits.
            double r = 0;
            //wenn kein Zeichensatz erkannt wurde, ist dieser 0
            if (charSet > 0)
            {
                r = Math.Log(Math.Pow((int)charSet, passSize)) / Math.Log(2);
            }
            // Math.Pow overflows past about 1.8e308. With all four classes (93) this happens from
            // length 157 on, and a fixed 1020 is returned.
            if (double.IsInfinity(r))
            {
                return 1020;
            }
            r = Math.Round(r, 0);
            return (int)r;
        }

        /// <summary>
        /// NIST-Passwort-Komplexität
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public static CharsetEnum GetCharsetEnumOfChar(char c)
        {
            // The checks run in order and a later match would overwrite an earlier one, but the
            // four patterns do not overlap. Letters outside a-z and A-Z, such as "ä", give None.
            CharsetEnum charset = CharsetEnum.None;
            charset = IsNumber(c) ? CharsetEnum.IsNumber : charset;
            charset = IsLowerCaseChar(c) ? CharsetEnum.IsLowerCaseCharacter : charset;
            charset = IsUpperCaseChar(c) ? CharsetEnum.IsUpperCaseCharacter : charset;
            charset = IsPunctuation(c) ? CharsetEnum.IsPunctuation : charset;
            return charset;
        }

        /// <summary>
        /// Each flag only switches on and stays on once any character matches. The decrypted
        /// characters are zeroed before returning.
        /// </summary>
        public static CharsetStruct GetCharsetStructOfSecureString(SecureString password)
        {
            CharsetStruct sc = new CharsetStruct();
            char[] receiveStr = SecureTextBoxHelper.GetCharArrayOfSecureString(password);
            foreach (char c in receiveStr)
            {
                sc.hasNumber = (IsNumber(c) || sc.hasNumber) ? true : false;
                sc.hasLowerCaseCharacter = (IsLowerCaseChar(c) || sc.hasLowerCaseCharacter) ? true : false;
                sc.hasUpperCaseCharacter = (IsUpperCaseChar(c) || sc.hasUpperCaseCharacter) ? true : false;
                sc.hasPunctuation = (IsPunctuation(c) || sc.hasPunctuation) ? true : false;
            }
            //Sicherheitslöschung
            Array.Clear(receiveStr, 0, password.Length);
            return sc;
        }

        /// <summary>
        /// Den Zeichensatz berechnen und als int zurückgeben.
        /// </summary>
        /// <param name="password">Passwort</param>
        /// <returns>Größe des Zeichensatzes</returns>
        public static int GetCharsetOfSecureString(SecureString password)
        {
            return GetCharsetPerCharacter(GetCharsetStructOfSecureString(password));
        }

        /// <summary>
        /// berechnet den Charset bei diesem secureString
        /// </summary>
        /// <param name="charsetStruct">enthaltene Zeichenarten bei diesem Passwort</param>
        /// <returns></returns>
        public static int GetCharsetPerCharacter(CharsetStruct charsetStruct)
        {
            // For example, digits plus uppercase give 10 + 26 = 36.
            return (
                (charsetStruct.hasNumber ? 10 : 0) +
                (charsetStruct.hasLowerCaseCharacter ? 26 : 0) +
                (charsetStruct.hasUpperCaseCharacter ? 26 : 0) +
                (charsetStruct.hasPunctuation ? 31 : 0)
                );
        }

        /// <summary>
        /// Prüft, ob das Zeichen eine Zahl ist.
        /// </summary>
        public static bool IsNumber(char c)
        {
            // \d in .NET also matches decimal digits of other scripts, not only 0-9.
            Regex regex = new Regex(@"[\d]");
            return regex.IsMatch(c + "");
        }

        /// <summary>
        /// Prüft, ob das Zeichen ein Kleinbuchstabe ist.
        /// </summary>
        public static bool IsLowerCaseChar(char c)
        {
            // Only the ASCII letters a-z match.
            Regex regex = new Regex(@"[a-z]");
            return regex.IsMatch(c + "");
        }

        /// <summary>
        /// Prüft, ob das Zeichen ein Großbuchstabe ist.
        /// Prüfung erfolgt einfach, Umlaute werden nicht beachtet.
        /// </summary>
        public static bool IsUpperCaseChar(char c)
        {
            // Only the ASCII letters A-Z match.
            Regex regex = new Regex(@"[A-Z]");
            return regex.IsMatch(c + "");
        }

        /// <summary>
        /// Prüft, ob das Zeichen ein Sonderzeichen ist.
        /// Prüfung erfolgt einfach, Umlaute werden nicht beachtet.
        /// </summary>
        public static bool IsPunctuation(char c)
        {
            // Matches any non-word character (including spaces), '|' and '_'.
            Regex regex = new Regex(@"[\W|_]");
            return regex.IsMatch(c + "");
        }
    }
}
