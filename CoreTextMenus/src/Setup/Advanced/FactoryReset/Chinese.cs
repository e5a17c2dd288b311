/*
 * Sets the factory reset completion notice and a confirmation held in three fields, the third
 * assigned an empty string.
 */
namespace Core.Text.Menus.Setup.Advanced.FactoryReset
{
    public class Chinese : AbstractBaseClass
    {
        public Chinese()
            : base()
        {
            FACTORY_RESET_COMPLETE = "恢复出厂设置完成";
            CONFIRM_FACTORY_RESET_LINE_1 = "你想执行出厂重置?";
            CONFIRM_FACTORY_RESET_LINE_2 = "该仪器将关闭时恢复出厂设置完成";
            CONFIRM_FACTORY_RESET_LINE_3 = "";
        }
    }
}
