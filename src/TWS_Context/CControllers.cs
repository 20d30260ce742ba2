/*
 * Bundles the controllers that are reached through CContext.Controllers. Each one is built once
 * together with this holder, except DialingPlan, which is settable and stays null until something
 * assigns it.
 */
using TWS_Interfaces;

namespace TWS_Context
{
    public class CControllers
    {
        public IDialingPlanController DialingPlan { get; set; }
        public CContactsController Contacts { get; } = new CContactsController();
        public CParametersController Parameters { get; } = new CParametersController();
        public CUpdateController Update { get; } = new CUpdateController();
        public CAuthorizationsController Authorizations { get; } = new CAuthorizationsController();
        public CTokensController Tokens { get; } = new CTokensController();
        public CUserController User { get; } = new CUserController();
    }
}
