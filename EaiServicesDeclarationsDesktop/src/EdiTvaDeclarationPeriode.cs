/*
 * Copies a declaration period's start and end dates out of an IEdiTVADeclaration when constructed,
 * and writes them back onto a given declaration through CreateToTva.
 */
using System;
using SageEdiTvaLib;

namespace Eai.Services.Declarations.Desktop
{
  public  class EdiTvaDeclarationPeriode
  {
      DateTime _debut;
      DateTime _fin;
      #region Properties
      public DateTime Debut
      {
          get { return _debut; }
              set { _debut = value; }
          }
      public DateTime Fin
      {
          get { return _fin; }
          set { _fin = value; }
      }
      #endregion
      #region Constructors
      public EdiTvaDeclarationPeriode(IEdiTVADeclaration periode)
      {
          _debut = periode.Debut;
          _fin = periode.Fin;
      }
      #endregion
      #region Methods
      /// <summary>
      /// Both dates are always written, because a DateTime cannot be null and so no field is ever
      /// skipped.
      /// </summary>
      public void CreateToTva(IEdiTVADeclaration periode)
      {
          periode.Debut = _debut;
          periode.Fin = _fin;
      }
      #endregion
  }
}
