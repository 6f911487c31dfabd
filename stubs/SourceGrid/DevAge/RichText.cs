// Stand-in for DevAge.Windows.Forms.RichText of the grid library's controls part (not served for
// this project), written from the calls made by 002_DriverInstaller.
namespace DevAge.Windows.Forms
{
    /// <summary>
    /// A rich text value: the text with its formatting in RTF.
    /// </summary>
    public class RichText
    {
        private string m_rtf;

        public RichText(string rtf)
        {
            m_rtf = rtf;
        }

        public string Rtf
        {
            get { return m_rtf; }
            set { m_rtf = value; }
        }
    }
}
