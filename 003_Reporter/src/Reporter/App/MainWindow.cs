using System;
using System.Windows.Forms;

namespace Reporter.App
{
    public class MainWindow : Form
    {
    }
}
