/*
 * Three-way verdict on a mod: the single Valid instance, or Questionable or Invalid, each with a
 * reason. IsValid treats Questionable as usable, so only Invalid yields false.
 */
namespace Stalker_Mod_Manager
{
    abstract class ModValidity
    {
        protected ModValidity()
        {
        }

        public bool IsValid 
        {
            get 
            {
                // Valid is matched by reference to its singleton, and its private constructor
                // leaves Instance as the only Valid object. A ModValidity that is none of the
                // three nested kinds reaches the throw.
                if (this == ModValidity.Valid.Instance)
                    return true;
                else if (this is ModValidity.Questionable)
                    return true;
                else if (this is ModValidity.Invalid)
                    return false;
                else
                    throw new Nemerle.Core.MatchFailureException();
            }
        }

        protected internal sealed class Valid : ModValidity
        {
            public static readonly Valid Instance = new Valid();

            private Valid()
            {
            }
        }

        protected internal sealed class Questionable : ModValidity
        {
            public readonly string reason;

            public Questionable(string reason)
            {
                this.reason = reason;
            }
        }

        protected internal sealed class Invalid : ModValidity
        {
            public readonly string reason;

            public Invalid(string reason)
            {
                this.reason = reason;
            }
        }
    }
}
