using VelmeLia.Database.Collections;

namespace VelmeLia.Core.Reports
{
    /// <summary>
    /// Classe base para os relatórios do sistema
    /// </summary>
    public class MobileReport
    {
    }
}
