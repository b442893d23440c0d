// Stands in for the name library's DefaultGenerators (the rest of the vendored Sobriquet): each
// generator joins a weighted start and a weighted end from small sample lists of WeightedName,
// drawn with UnityEngine.Random (as NameGenerator's own coin flip), so names differ from start to
// start; the constructor's number is the caller's and draws nothing.

namespace Sobriquet
{
    public class DefaultGenerators
    {
        public Generator MaleFirstName;
        public Generator FemaleFirstName;
        public Generator LastName;

        public DefaultGenerators(int seed)
        {
            MaleFirstName = new Generator(
                Parts("Al 3", "Bor 2", "Ced 2", "Dar 3", "Ed 3", "Gar 2", "Hal 2", "Ivo 1", "Jor 2", "Ken 2", "Lor 1", "Mar 3"),
                Parts("ric 3", "an 3", "win 2", "mund 1", "bert 2", "old 2", "ias 1", "o 2", "en 3", "ard 2"));
            FemaleFirstName = new Generator(
                Parts("Bri 2", "Cel 2", "Dar 2", "El 3", "Fen 1", "Gwen 2", "Is 2", "Lil 3", "Mar 2", "Ros 2", "Syl 1", "Tam 1"),
                Parts("a 3", "ina 2", "wyn 2", "ra 3", "isse 2", "ith 1", "ys 1", "ana 2", "ette 1", "ia 2"));
            LastName = new Generator(
                Parts("Ash 2", "Black 3", "Bright 1", "Cold 1", "Dun 2", "Fair 2", "Grey 3", "Hart 2", "Iron 2", "Oak 2", "Stone 3", "Wolf 2"),
                Parts("ford 3", "wood 3", "brook 2", "well 2", "more 1", "vale 2", "hill 3", "stead 1", "croft 1", "ley 2"));
        }

        // "Name weight" pairs
        static WeightedName[] Parts(params string[] parts)
        {
            WeightedName[] names = new WeightedName[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                string[] pair = parts[i].Split(' ');
                names[i] = new WeightedName(pair[0], int.Parse(pair[1]));
            }
            return names;
        }

        public class Generator
        {
            readonly WeightedName[] starts, ends;
            string last;

            public Generator(WeightedName[] starts, WeightedName[] ends)
            {
                this.starts = starts;
                this.ends = ends;
            }

            /// <summary> A new name, never the same as the one before. </summary>
            public string Next()
            {
                string name;
                do
                {
                    name = Pick(starts) + Pick(ends);
                } while (name == last);
                last = name;
                return name;
            }

            string Pick(WeightedName[] names)
            {
                int total = 0;
                foreach (WeightedName name in names)
                {
                    total += name.Weight;
                }
                int roll = UnityEngine.Random.Range(0, total);
                int i = 0;
                while (roll >= names[i].Weight)
                {
                    roll -= names[i].Weight;
                    i++;
                }
                return names[i].Name;
            }
        }
    }
}
