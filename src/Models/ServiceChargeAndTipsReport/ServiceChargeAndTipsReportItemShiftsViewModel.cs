/*
 * Holds one shift row's points, an integer Show value, its service charge and its tips, each
 * exposed through a generated property that raises change notifications when set.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace DraveLia.MyProjectName.Models.ServiceChargeAndTipsReport
{
    public partial class ServiceChargeAndTipsReportItemShiftsViewModel : ObservableObject
    {
        [ObservableProperty]
        private decimal pts;

        [ObservableProperty]
        private int show;

        /// <summary>
        /// 服务费
        /// </summary>
        [ObservableProperty]
        private decimal serviceCharge;

        /// <summary>
        /// 小费
        /// </summary>
        [ObservableProperty]
        private decimal tips;
    }
}
