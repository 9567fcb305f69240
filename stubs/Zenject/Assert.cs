// Stand-in for ModestTree (Zenject's helper library): a small working replacement with only what this project uses.
using Zenject;

namespace ModestTree
{
    public static class Assert
    {
        public static void That(bool condition)
        {
            if (!condition)
            {
                throw new ZenjectException("Assert hit!");
            }
        }

        public static void That(bool condition, string message, params object[] args)
        {
            if (!condition)
            {
                throw new ZenjectException("Assert hit! " + (args.Length > 0 ? string.Format(message, args) : message));
            }
        }

        public static void IsNotNull(object value)
        {
            That(value != null, "Unexpected null value");
        }
    }
}
