/*
 * Holds a node with text, bytes and untyped values, plus a child list that its setters append to
 * rather than replace.
 */
using System.Collections.Generic;

public sealed class ACL
{
    public object Tag;
    public long p = -1L;
    private List<ACL> _LstC = new List<ACL>();
    public ACL()
    {
    }
    public string text { get; set; }
    public string t { get; set; }
    public object n { get; set; }
    public object k { get; set; }
    public object l { get; set; }
    public byte[] b { get; set; }
    public List<ACL> LstC
    {
        get { return _LstC; }
        // Assigning adds each non-null item to the existing children, keeping the old ones; a null
        // list changes nothing.
        set
        {
            if (value != null)
            {
                foreach (var item in value)
                {
                    if (item != null)
                    {
                        _LstC.Add(item);
                    }
                }
            }
        }
    }
    public ACL C
    {
        // Write-only: assigning adds one child, and null is ignored.
        set
        {
            if (value != null)
            {
                _LstC.Add(value);
            }
        }
    }
}
