using TitaniumAlloyPlugin;

namespace TitaniumAlloy
{
    /// <summary>
    /// Weather of one day: today's conditions or one forecast day.
    /// </summary>
    class WeatherPanelPage : BasePanelPage
    {
        public int Temperature { get; set; }
        public int Low { get; set; }
        public int High { get; set; }
        public int Precipitation { get; set; }
        public int ConditionCode { get; set; }
        public string Description { get; set; }
        public string DayOfTheWeek { get; set; }
    }
}
