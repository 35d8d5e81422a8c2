public class EditorHost : Host
{
    public override void Print() { }
}
