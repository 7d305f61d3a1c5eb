namespace BraraVel.Logic.Handlers
{

    partial class csExcelHandler
    {
    }
}
