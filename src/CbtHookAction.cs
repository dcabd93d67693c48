/*
 * Names the Windows CBT hook notification codes, each numbered exactly as Windows passes them to a
 * CBT hook procedure.
 */
namespace ElleLix.HistClient.Util
{
    internal enum CbtHookAction
    {
        HCBT_MOVESIZE = 0,
        HCBT_MINMAX = 1,
        HCBT_QS = 2,
        HCBT_CREATEWND = 3,
        HCBT_DESTROYWND = 4,
        HCBT_ACTIVATE = 5,
        HCBT_CLICKSKIPPED = 6,
        HCBT_KEYSKIPPED = 7,
        HCBT_SYSCOMMAND = 8,
        HCBT_SETFOCUS = 9
    }
}
