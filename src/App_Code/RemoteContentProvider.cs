using BRADETO.Titan.Interop;

public static class RemoteContentProvider
{
    // The FileElement of one path in the page's server session, or null.
    public static FileElement GetFileElement(BRADETOPage page, string path)
    {
        ServerAPIResult result = BRADETOPage.GetServer().CreateFileSystem().GetProperties(page.GetBRADETOSession(), path, "");
        if (result.ErrorCode != (int)ErrorCodes.SUCCESS)
            return null;
        return new FileElement((DataRecord)result.Result);
    }
}
