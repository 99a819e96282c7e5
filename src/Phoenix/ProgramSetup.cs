/*
 * Links one program identifier to the rationale name it uses.
 */
namespace Galmeria.Phoenix
{
    public class ProgramSetup
    {
        public ProgramId ProgramId { get; set; }

        public string RationaleName { get; set; }
    }
}
