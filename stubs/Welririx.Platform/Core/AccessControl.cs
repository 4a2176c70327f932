// Stand-in for the Welririx platform (not the real product): signed-in user and access rights.
using System;
using System.Collections.Generic;
using System.Linq;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Resources;

namespace Welririx.Core.AccessControl
{
    public interface IAccessUser : IReadOnlyComponent
    {
        IEmployee Employee { get; }
        UserInfo UserInfo { get; }
        Result GetAccPath(int accessId, ref string path);
        bool HaveAccRight(string rightPath, string statusPath);
        bool HasAccess(params string[] nodes);
        bool HasPurchasedServerLicense(string product);
    }

    /// <summary>The employee signed in (no password: a sign-in stand-in). Rights are "/"-joined paths granted by USERACCESS rows.</summary>
    public class AccessUser : IAccessUser
    {
        private AccessUser(IEmployee employee)
        {
            Employee = employee;
            UserInfo = new UserInfo(employee.EmployeeID);
        }

        /// <summary>Loads the EMPLOYEE row; null when there is no such employee.</summary>
        public static AccessUser SignIn(string employeeId)
        {
            if (string.IsNullOrWhiteSpace(employeeId))
            {
                return null;
            }
            Employee employee = new Employee();
            employee.EmployeeID = employeeId.Trim();
            Result result = employee.LoadByKey();
            if (!result.IsSuccess || result.IsNoDataFound)
            {
                return null;
            }
            AccessUser user = new AccessUser(employee);
            employee.SetUser(user.UserInfo);
            return user;
        }

        public IEmployee Employee { get; private set; }

        public UserInfo UserInfo { get; private set; }

        public Provider GetProvider()
        {
            return UserInfo.UsersDefaultProvider;
        }

        /// <summary>The PATH of the ACCESSITEM row with that id.</summary>
        public Result GetAccPath(int accessId, ref string path)
        {
            Result result = Result.Success;
            try
            {
                object value = GetProvider().ExecuteScalar("SELECT PATH FROM ACCESSITEM WHERE ACCESSID = @p0", accessId);
                if (value == null || value.ToString().Trim().Length == 0)
                {
                    return Result.Error("No access item " + accessId + ".");
                }
                path = value.ToString().Trim();
            }
            catch (Exception ex)
            {
                result = Result.Error("Reading access item " + accessId + " failed", ex);
            }
            return result;
        }

        /// <summary>Both rights.</summary>
        public bool HaveAccRight(string rightPath, string statusPath)
        {
            return HasRight(rightPath) && HasRight(statusPath);
        }

        public bool HasAccess(params string[] nodes)
        {
            return nodes != null && nodes.Length > 0 && HasRight(string.Join("/", nodes));
        }

        /// <summary>No server licence is purchased in the stand-in.</summary>
        public bool HasPurchasedServerLicense(string product)
        {
            return false;
        }

        /// <summary>Granted when a USERACCESS row of this employee has the path or an ancestor of it.</summary>
        public bool HasRight(string path)
        {
            string wanted = Normalize(path);
            if (wanted.Length == 0)
            {
                return false;
            }
            foreach (string granted in GrantedPaths())
            {
                if (granted.Length > 0 && (string.Equals(wanted, granted, StringComparison.OrdinalIgnoreCase)
                    || wanted.StartsWith(granted + "/", StringComparison.OrdinalIgnoreCase)))
                {
                    return true;
                }
            }
            return false;
        }

        private List<string> GrantedPaths()
        {
            return GetProvider().Read("SELECT PATH FROM USERACCESS WHERE EMPLOYEEID = @p0", new object[] { Employee.EmployeeID }).Select(row => Normalize(Convert.ToString(row[0]))).ToList();
        }

        private static string Normalize(string path)
        {
            return (path ?? "").Trim().Trim('/').Trim();
        }
    }
}
