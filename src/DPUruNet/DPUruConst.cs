/*
 * Holds one constant, DPFJ_PROBABILITY_ONE, equal to the largest int value.
 */
namespace DPUruNet
{
    public static class DPUruConst
    {

        public const int DPFJ_PROBABILITY_ONE = int.MaxValue;
    }
}
