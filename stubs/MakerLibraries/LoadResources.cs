// Stand-in for the maker's LoadResources library (translatable strings, product name), which no
// registry serves: only the members that the project calls.
using System.Reflection;

namespace LoadResources
{
    /// <summary>A text shown to the user.</summary>
    public class LString
    {
        public string Text { get; }

        private LString(string text)
        {
            Text = text;
        }

        public static LString From(string text)
        {
            return new LString(text);
        }

        public override string ToString()
        {
            return Text;
        }
    }

    public static class LoadPack
    {
        /// <summary>The product attribute of the program that runs, else its name.</summary>
        public static string ProductName
        {
            get
            {
                var assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
                var product = assembly.GetCustomAttribute<AssemblyProductAttribute>();
                return product != null && product.Product != "" ? product.Product : assembly.GetName().Name;
            }
        }
    }
}
