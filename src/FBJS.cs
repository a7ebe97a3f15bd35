/*
 * Empty singleton: its Init does nothing and it holds no state of its own.
 */
using MideRel;

public class FBJS : JellySingleton<FBJS, FBJS>
{
    
    public override void Init() {
    }
	
}
