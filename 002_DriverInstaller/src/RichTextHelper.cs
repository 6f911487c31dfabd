/*
 * Converts between plain text and DevAge RichText by way of a temporary RichTextBox, which does
 * the RTF encoding and decoding; each call creates and disposes its own box.
 */
using System;
using System.Windows.Forms;
using System.Text.RegularExpressions;

public static class RichTextHelper
{
  public static DevAge.Windows.Forms.RichText CreateRichText( string val )
  {
    return RichTextHelper.CreateStyledRichText(val, System.Drawing.FontStyle.Regular);
  }

  public static DevAge.Windows.Forms.RichText CreateStyledRichText( string val, System.Drawing.FontStyle objFontStyle )
  {
    string rtf = string.Empty;
    RichTextBox objRichTextBox = new RichTextBox();
    try 
    { 
      objRichTextBox.Text = val;
      // Regular keeps the box's default font; any other style is applied to the whole text.
      if (objFontStyle != System.Drawing.FontStyle.Regular)
      {
        // update the font of the rtf 
        objRichTextBox.Font = new System.Drawing.Font(objRichTextBox.Font, objFontStyle);
      }
      rtf = objRichTextBox.Rtf;
    }
    catch (Exception) 
    { 
      // If setting the text or font throws, the result is the RTF of an empty box instead of an
      // exception.
      objRichTextBox.Text = String.Empty;
      rtf = objRichTextBox.Rtf;
    }
    objRichTextBox.Dispose();
    return new DevAge.Windows.Forms.RichText(rtf);
  }

  public static string ExtractText( DevAge.Windows.Forms.RichText objRichText )
  {
    string text = string.Empty;
    RichTextBox objRichTextBox = new RichTextBox();
    try 
    { 
      // Invalid RTF leaves the result as an empty string, because the exception is swallowed.
      objRichTextBox.Rtf = objRichText.Rtf; 
      text = objRichTextBox.Text;
    }
    catch (Exception) {}
    objRichTextBox.Dispose();
    return text;
  }

  public static string ExtractCleanText( DevAge.Windows.Forms.RichText objRichText )
  {
    // Deletes every match of a string-table pattern from the extracted plain text.
    return Regex.Replace(RichTextHelper.ExtractText(objRichText), StringTable.GetString(289376341), String.Empty);
  }
}
