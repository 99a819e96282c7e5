/*
 * Holds the setup list. The ProgramId indexer uses Single, so it throws unless exactly one setup
 * has that identifier.
 */
using System.Collections.Generic;
using System.Linq;

namespace Galmeria.Phoenix
{
    public class Programs
    {
        public List<ProgramSetup> ProgramSetups { get; } = new List<ProgramSetup>();

        public ProgramSetup this[ProgramId programId]
        {
            get
            {
                return this.ProgramSetups.Single(p => p.ProgramId == programId);
            }
        }
    }
}
