/*
 * Base EDI element: ToText yields "?" unless a subclass overrides it, and each instance gets its
 * own new Scheme.
 */
using CMN;

namespace EDI
{
    public class BaseElement
    {
        public virtual string ToText()
        {
            return "?";
        }

        public Scheme scheme = new Scheme();
    }
}
