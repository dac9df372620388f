using System.Windows;

namespace priratro
{
    public partial class App : Application
    {
    }
}
