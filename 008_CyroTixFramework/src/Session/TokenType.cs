/*
 * Kinds of session token; implicit values make User zero and the default.
 */
namespace CyroTix.Framework.Session {
public enum TokenType {
  User,
  DatamanagementAdmin,
  Customizer
}}
