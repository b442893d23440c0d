/*
 * Pairs a name string with an integer weight, both set by one constructor.
 */
using UnityEngine;
namespace Sobriquet
{
    public struct WeightedName
    {
        public string Name;
        public int Weight;
        public WeightedName(string name, int weight)
        {
            Name = name;
            Weight = weight;
        }
    }
}
