using System;
using System.Windows.Forms;
using System.Text.RegularExpressions;

public static class RichTextHelper
{
  public static DevAge.Windows.Forms.RichText CreateRichText( string val )
  {
    return RichTextHelper.CreateStyledRichText(val, System.Drawing.FontStyle.Regular);
  }

  /// <summary>
  /// Regular style keeps the text box's default font; any other style replaces the font before the
  /// RTF is read, so the markup carries it.
  /// </summary>
  public static DevAge.Windows.Forms.RichText CreateStyledRichText( string val, System.Drawing.FontStyle objFontStyle )
  {
    string xret = string.Empty;
    RichTextBox objRichText = new RichTextBox();
    try 
    { 
      objRichText.Text = val;
      if (objFontStyle != System.Drawing.FontStyle.Regular)
      {
        // update the font of the rtf 
        objRichText.Font = new System.Drawing.Font(objRichText.Font, objFontStyle);
      }
      xret = objRichText.Rtf;
    }
    catch (Exception) 
    { 
      objRichText.Text = String.Empty;
      xret = objRichText.Rtf;
    }
    objRichText.Dispose();
    return new DevAge.Windows.Forms.RichText(xret);
  }

  public static string ExtractText( DevAge.Windows.Forms.RichText objRichText )
  {
    string xret = string.Empty;
    RichTextBox objTemp = new RichTextBox();
    try 
    { 
      objTemp.Rtf = objRichText.Rtf; 
      xret = objTemp.Text;
    }
    catch (Exception) {}
    objTemp.Dispose();
    return xret;
  }

  public static string ExtractCleanText( DevAge.Windows.Forms.RichText objRichText )
  {
    return Regex.Replace(RichTextHelper.ExtractText(objRichText), StringTable.GetString(289376341), String.Empty);
  }
}
