/*
 * Names kinds of organisation objects, numbered from zero in declared order.
 */
namespace FM.Common.ViewModels
{
    public enum OrganisationObjectType
    {
        Section,
        SectionUser,
        ExternalExecutor,
        ServiceAgreement,
        Account,
        Project
    }
}
