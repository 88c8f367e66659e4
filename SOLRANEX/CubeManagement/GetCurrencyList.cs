using System.Linq;
using Framework.Core;
using PayInterface.Messages.Cube;
using SOLRANEX.DBHelper;

namespace SOLRANEX.CubeManagement
{
    /// <summary>
    /// The currencies the pay page shows amounts in (ISO 4217 number, code, Arabic name, decimal places), from the
    /// Currency table; no merchant or terminal is involved.
    /// </summary>
    public class GetCurrencyList : CubeOperationBase<CurrencyRequest, CurrencyRespons>
    {
        /// <summary>
        /// Overrides Execute itself, so no merchant or terminal is checked.
        /// </summary>
        protected override void Execute(CurrencyRequest requestParameter, CurrencyRespons responseParameter)
        {
            // Every row is returned, and the id is narrowed to short. An empty table still answers
            // Success.
            responseParameter.CurrencyList = CurrencyDBHelper.GetAllCurrencies()
                .Select(c => new CubeCurrency { Id = (short)c.Id, Describtion = c.Describtion, DescriptionAr = c.DescriptionAr, DecimalPlace = c.DecimalPlace })
                .ToList();
            responseParameter.Success = true;
        }
    }
}
