/*
 * Describes one contact person of a customer: string identifiers plus a numeric CustomerId, name,
 * gender, department, job, phone, mobile, email and messenger handles, a description and an active
 * flag. Each value sits in a private field behind a plain property. The paged list record adds
 * nothing to its base.
 */
using Ellevik.Api.Framework.Models;

namespace Ellevik.Api.Models.Customers;

/// <summary>
/// A record can only derive from another record, so BaseEllevikEntityModel is one too, and equality
/// also compares the members that base declares.
/// </summary>
public record CustomerContactsModel : BaseEllevikEntityModel
{
    private string _gid;

    private string _customerGid;

    private string _customerContactsName;
    private int _customerId;

    private string _gender;

    private string _deptName;

    /// <summary>
    /// 职位
    /// </summary>
    private string _job;

    private string _tel;

    private string _mobile;
    private string _email;
    private string _qq;
    private string _weixin;

    private string _description;
    /// <summary>
    /// Stays false unless set, since bool fields default to false.
    /// </summary>
    private bool _active;

    public string Gid
    {
        get => _gid;
        set => _gid = value;
    }

    public string CustomerGid
    {
        get => _customerGid;
        set => _customerGid = value;
    }

    public string CustomerContactsName
    {
        get => _customerContactsName;
        set => _customerContactsName = value;
    }

    public int CustomerId
    {
        get => _customerId;
        set => _customerId = value;
    }

    public string Gender
    {
        get => _gender;
        set => _gender = value;
    }

    public string DeptName
    {
        get => _deptName;
        set => _deptName = value;
    }

    public string Job
    {
        get => _job;
        set => _job = value;
    }

    public string Tel
    {
        get => _tel;
        set => _tel = value;
    }

    public string Mobile
    {
        get => _mobile;
        set => _mobile = value;
    }

    public string Email
    {
        get => _email;
        set => _email = value;
    }

    public string QQ
    {
        get => _qq;
        set => _qq = value;
    }

    public string Weixin
    {
        get => _weixin;
        set => _weixin = value;
    }

    public string Description
    {
        get => _description;
        set => _description = value;
    }

    public bool Active
    {
        get => _active;
        set => _active = value;
    }
}

/// <summary>
/// Declares no members, so it behaves like BasePagedModel except for its type, which record
/// equality also checks.
/// </summary>
public record CustomerContactsPagedListModel : BasePagedModel
{
}
