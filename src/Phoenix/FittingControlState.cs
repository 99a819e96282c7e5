/*
 * Holds the current fitting mode and a separate fitting identifier for each side.
 */
using System;

namespace Galmeria.Phoenix
{
    public class FittingControlState
    {
        public FittingMode FittingMode { get; set; }

        public Sideable<Guid> FittingId { get; set; }
    }
}
