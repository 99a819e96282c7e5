/*
 * Holds one value per side. Value and Assign map Left to Left and the other side to Right.
 * StrictSides lazily yields only the sides whose value is not null, in left-then-right order, and
 * AsEnumerable returns those values. For non-nullable value types such as Guid, both sides are
 * always yielded.
 */
using System.Collections.Generic;
using System.Linq;

namespace Galmeria.Phoenix
{
    public class Sideable<T>
    {
        public T Left { get; set; }

        public T Right { get; set; }

        public T Value(StrictSide side)
        {
            return side == StrictSide.Left ? this.Left : this.Right;
        }

        public void Assign(StrictSide side, T value)
        {
            if (side == StrictSide.Left)
            {
                this.Left = value;
            }
            else
            {
                this.Right = value;
            }
        }

        public IEnumerable<StrictSide> StrictSides()
        {
            return new[] { StrictSide.Left, StrictSide.Right }.Where(side => this.Value(side) != null);
        }

        public IEnumerable<T> AsEnumerable()
        {
            return this.StrictSides().Select(this.Value);
        }
    }
}
