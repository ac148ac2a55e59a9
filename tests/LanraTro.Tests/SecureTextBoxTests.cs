using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AbFlexTrans;
using LanraTro;
using LanraTro.Hash;
using Xunit;

public class SecureTextBoxTests : IClassFixture<XDisplay>
{
    private static void Press(Control control, int message, int key)
    {
        Message m = Message.Create(control.Handle, message, (IntPtr)key, IntPtr.Zero);
        control.PreProcessMessage(ref m);
    }

    [Fact]
    public void TypedCharactersGoOnlyIntoTheSecureString()
    {
        using (var box = new SecureTextBox())
        {
            bool entered = false;
            box.enterKeyPressedEvent += () => entered = true;
            foreach (char c in "Ab1!")
            {
                Press(box, 0x0102, c); // WM_CHAR
            }
            box.SelectionStart = 1;
            Press(box, 0x0102, 'x');              // inserted at the caret: "Axb1!"
            Press(box, 0x0100, (int)Keys.Delete); // WM_KEYDOWN, after the caret: "Ax1!"
            Press(box, 0x0102, '\b');             // before the caret: "A1!"
            Press(box, 0x0102, '\r');

            Assert.Equal("A1!", SecureTextBoxHelper.UnencryptSecureString(box.SecureText));
            Assert.Matches(@"^\*+$", box.Text);
            Assert.Equal(18, box.BitStrengthWatcher.GetBitStrength());
            Assert.Equal(HashHelper.GetSHA256HashAsBase64("A1!"), box.GetPasswordHash());
            Assert.Equal(HashHelper.GetSHA256HashAsBase64("a1!"), box.GetLowCharacterHash());
            Assert.True(entered);
        }
    }

    [Fact]
    public void ShowPasswordControlHoldsOneBoxPerCharacter()
    {
        using (var show = new SecureShowPasswordControl())
        {
            show.AppendChar('a');
            show.AppendChar('B');
            Control panel = show.Controls[0];
            Assert.Equal(new[] { "a", "B" }, panel.Controls.OfType<TextBox>().Select(t => t.Text));
            Assert.Equal(11, show.BitStrengthWatcher.GetBitStrength());
            show.ClearPassword();
            Assert.Empty(panel.Controls);
        }
    }

    [Fact]
    public void PasteMenuIsTranslatedFromTheLanguageFile()
    {
        string file = Path.GetTempFileName();
        File.WriteAllText(file, "<language name=\"Deutsch\" culture=\"de\"><entry key=\"LanraTro.Paste\">Einfügen</entry></language>");
        try
        {
            using (var box = new SecureTextBox())
            {
                box.UpdateLanguage(new LanguageInfo(file));
                Assert.Equal("Einfügen", box.ContextMenuStrip.Items[0].Text);
            }
        }
        finally
        {
            File.Delete(file);
        }
    }
}
