// Stand-in for the parts of the FMOD Ex C# wrapper that src/FMOD/FMOD.cs calls: the RESULT codes it
// returns and the System class it fills. The native fmodex library is not needed: in a 64-bit
// process Factory.System_Create returns ERR_FILE_BAD before any native call.
namespace FMOD
{
    public enum RESULT
    {
        OK,
        ERR_FILE_BAD,
    }

    public class System
    {
        private global::System.IntPtr handle;

        public void setRaw(global::System.IntPtr system)
        {
            handle = system;
        }
    }
}
