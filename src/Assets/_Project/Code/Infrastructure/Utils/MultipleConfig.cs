/*
 * Holds a set of configs, copied into an array once in the constructor so a lazy sequence is
 * enumerated only there; a null sequence throws ArgumentNullException.
 */
#region

using System.Collections.Generic;
using System.Linq;

#endregion

namespace Code.Infrastructure.Utils
{
    public class MultipleConfig<T>
    {
        public MultipleConfig(IEnumerable<T> configs)
        {
            Configs = configs.ToArray();
        }

        public T[] Configs { get; }
    }
}
