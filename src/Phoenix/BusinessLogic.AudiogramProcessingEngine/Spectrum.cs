/*
 * Wraps a value array and stores the caller's array itself. Two spectra are equal when their
 * values match element by element, and the hash uses only the length, so equal spectra always hash
 * alike.
 */
using System.Linq;

namespace Galmeria.Phoenix.BusinessLogic.AudiogramProcessingEngine
{
    public class Spectrum
    {
        public Spectrum(double[] values)
        {
            this.Values = values;
        }

        public double[] Values { get; }

        public override bool Equals(object obj)
        {
            return obj is Spectrum other && this.Values.SequenceEqual(other.Values);
        }

        public override int GetHashCode()
        {
            return this.Values.Length;
        }
    }
}
