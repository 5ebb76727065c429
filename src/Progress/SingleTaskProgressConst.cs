using System.Diagnostics.CodeAnalysis;

namespace DraveLia.MyProjectName.Progress
{
    /// <summary>
    /// 单任务进度窗口常量
    /// </summary>
    public class SingleTaskProgressConst
    {
    }
}
