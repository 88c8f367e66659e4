/*
 * Holds a terminal node's login: the user id text, a password string, a nullable active flag, and
 * insertion and last-update times.
 */
using System;
namespace Common.DbPropertyLayer
{
    public class TerminalUser
    {

        public virtual long Id { get; set; }
       
        public virtual string UserId { get; set; }
       
        public virtual string Password { get; set; }
     
        public virtual bool? IsActive { get; set; }
    
        public virtual int TerminalNodeId { get; set; }
   
        public virtual DateTime? InsertionDate { get; set; }
   
        public virtual DateTime? LastUpdateDate { get; set; }
    }
}
