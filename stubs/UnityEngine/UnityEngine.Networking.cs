// Stand-in for UnityEngine.Networking (UNet): one player who hosts, and writers/readers that really write and read.
using System.IO;
using System.Linq;

namespace UnityEngine.Networking;

public static partial class NetworkServer
{
    /// <summary>
    /// Always true in this stub; in UNet it is true only while a server is running.
    /// </summary>
    public static bool active => true;
}

public partial class NetworkBehaviour : MonoBehaviour
{
    /// <summary>
    /// Always true in this stub; in UNet only the local player's object reports true.
    /// </summary>
    public bool isLocalPlayer => true;
}

public partial class NetworkWriter
{
    internal readonly MemoryStream stream = new MemoryStream();
    readonly BinaryWriter w;
    public NetworkWriter() { w = new BinaryWriter(stream); }
    public void Write(int value) => w.Write(value);
    public void Write(bool value) => w.Write(value);
    public void Write(byte value) => w.Write(value);
    public void Write(Vector3 value)
    {
        w.Write(value.x);
        w.Write(value.y);
        w.Write(value.z);
    }
    // By instance id; 0 for none.
    public void Write(GameObject value) => w.Write(value ? value.GetInstanceID() : 0);
}

public partial class NetworkReader
{
    readonly BinaryReader r;
    public NetworkReader(NetworkWriter writer) { r = new BinaryReader(new MemoryStream(writer.stream.ToArray())); }
    public int ReadInt32() => r.ReadInt32();
    public bool ReadBoolean() => r.ReadBoolean();
    public byte ReadByte() => r.ReadByte();
    public Vector3 ReadVector3() => new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
    public GameObject ReadGameObject()
    {
        int id = r.ReadInt32();
        return Engine.objects.FirstOrDefault(g => g.GetInstanceID() == id);
    }
}
