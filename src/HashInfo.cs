using System;

[Serializable]
public class HashInfo
{
    public string hash;
    public long fileSize;
}
