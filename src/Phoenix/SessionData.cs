/*
 * Top-level state for one fitting session. It ties client data, per-side instrument selections,
 * HcpPreferences, fitting control state and office flags to a session ID and a saved flag.
 */
using System;

namespace Galmeria.Phoenix
{
    public class SessionData
    {
        public Guid SessionId { get; set; }

        public ClientData ClientData { get; set; }

        public Sideable<InstrumentSelectionData> InstrumentSelection { get; set; }

        public HcpPreferences HcpPreferences { get; set; }

        public FittingControlState FittingControlState { get; set; }

        public OfficeSession OfficeSession { get; set; }

        public bool IsSaved { get; set; }
    }
}
