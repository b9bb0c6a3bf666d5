/*
 * Registers a service named "Location" whose Current property returns a new default SourceLocation
 * on each read.
 */
namespace DevExpress.CodeRush.Core
{
    public sealed class LocationServices : Service
    {
        internal LocationServices()
        {
        }

        protected internal override string Name
        {
            get { return "Location"; }
        }

        public SourceLocation Current
        {
            get { return new SourceLocation(); }
        }
    }
}
