/*
 * Exposes a shared static default environment whose DoEvents hook does nothing unless a subclass
 * overrides it.
 */
using PMCode.models.tpa;



namespace PMCode.core
{
    public class PMCodeEnvironment
    {
       

        public static PMCodeEnvironment DefaultEnvironment = new PMCodeEnvironment();

        


        public virtual void DoEvents()
        { }
    }



}
