<?xml version="1.0" encoding="UTF-8"?>
<!-- Invoice preview, AssoSoftware style (23/10/2020) in its plainest form: document data, seller, buyer, lines, VAT summary, payments and
     attachments of an ordinary (v1.2) or simplified (v1.0) FatturaPA file. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="UTF-8" indent="yes"/>

  <xsl:template match="/*">
    <html>
      <head><title>Fattura elettronica - AssoSoftware</title></head>
      <body>
        <table width="100%"><tr>
          <td valign="top"><h2>Cedente / prestatore</h2><xsl:apply-templates select="FatturaElettronicaHeader/CedentePrestatore"/></td>
          <td valign="top"><h2>Cessionario / committente</h2><xsl:apply-templates select="FatturaElettronicaHeader/CessionarioCommittente"/></td>
        </tr></table>
        <xsl:apply-templates select="FatturaElettronicaBody"/>
      </body>
    </html>
  </xsl:template>

  <xsl:template match="CedentePrestatore | CessionarioCommittente">
    <p>
      <xsl:for-each select="(DatiAnagrafici/Anagrafica | . | AltriDatiIdentificativi)/*[self::Denominazione or self::Nome or self::Cognome]">
        <xsl:value-of select="."/><xsl:text> </xsl:text>
      </xsl:for-each>
      <xsl:if test=".//IdFiscaleIVA"><br/>Partita IVA: <xsl:value-of select=".//IdFiscaleIVA/IdPaese"/><xsl:value-of select=".//IdFiscaleIVA/IdCodice"/></xsl:if>
      <xsl:if test=".//CodiceFiscale"> - Codice fiscale: <xsl:value-of select=".//CodiceFiscale"/></xsl:if>
      <xsl:for-each select="(Sede | AltriDatiIdentificativi/Sede)[1]">
        <br/><xsl:value-of select="Indirizzo"/><xsl:text> </xsl:text><xsl:value-of select="NumeroCivico"/>,
        <xsl:value-of select="CAP"/><xsl:text> </xsl:text><xsl:value-of select="Comune"/>
        <xsl:if test="Provincia"> (<xsl:value-of select="Provincia"/>)</xsl:if>
      </xsl:for-each>
    </p>
  </xsl:template>

  <xsl:template match="FatturaElettronicaBody">
    <xsl:for-each select="DatiGenerali/DatiGeneraliDocumento">
      <h1><xsl:value-of select="TipoDocumento"/> n. <xsl:value-of select="Numero"/> del <xsl:value-of select="Data"/></h1>
      <p>Divisa: <xsl:value-of select="Divisa"/>
        <xsl:if test="ImportoTotaleDocumento"> - Totale documento: <xsl:value-of select="ImportoTotaleDocumento"/></xsl:if></p>
    </xsl:for-each>
    <h2>Linee</h2>
    <table border="1">
      <tr><th>N.</th><th>Descrizione</th><th>Quantità</th><th>Prezzo unitario</th><th>Importo</th><th>IVA %</th><th>Natura</th></tr>
      <xsl:for-each select="DatiBeniServizi/DettaglioLinee">
        <tr><td><xsl:value-of select="NumeroLinea"/></td><td><xsl:value-of select="Descrizione"/></td>
          <td><xsl:value-of select="Quantita"/><xsl:text> </xsl:text><xsl:value-of select="UnitaMisura"/></td>
          <td><xsl:value-of select="PrezzoUnitario"/></td><td><xsl:value-of select="PrezzoTotale"/></td>
          <td><xsl:value-of select="AliquotaIVA"/></td><td><xsl:value-of select="Natura"/></td></tr>
      </xsl:for-each>
      <xsl:for-each select="DatiBeniServizi[Importo]">
        <tr><td><xsl:value-of select="position()"/></td><td><xsl:value-of select="Descrizione"/></td><td/><td/>
          <td><xsl:value-of select="Importo"/></td><td><xsl:value-of select="DatiIVA/Aliquota"/></td><td><xsl:value-of select="Natura"/></td></tr>
      </xsl:for-each>
    </table>
    <xsl:if test="DatiBeniServizi/DatiRiepilogo">
      <h2>Riepilogo IVA</h2>
      <table border="1">
        <tr><th>IVA %</th><th>Natura</th><th>Imponibile</th><th>Imposta</th><th>Esigibilità</th></tr>
        <xsl:for-each select="DatiBeniServizi/DatiRiepilogo">
          <tr><td><xsl:value-of select="AliquotaIVA"/></td><td><xsl:value-of select="Natura"/></td>
            <td><xsl:value-of select="ImponibileImporto"/></td><td><xsl:value-of select="Imposta"/></td>
            <td><xsl:value-of select="EsigibilitaIVA"/></td></tr>
        </xsl:for-each>
      </table>
    </xsl:if>
    <xsl:if test="DatiPagamento">
      <h2>Pagamento</h2>
      <table border="1">
        <tr><th>Condizioni</th><th>Modalità</th><th>Scadenza</th><th>Importo</th><th>IBAN</th></tr>
        <xsl:for-each select="DatiPagamento/DettaglioPagamento">
          <tr><td><xsl:value-of select="../CondizioniPagamento"/></td><td><xsl:value-of select="ModalitaPagamento"/></td>
            <td><xsl:value-of select="DataScadenzaPagamento"/></td><td><xsl:value-of select="ImportoPagamento"/></td>
            <td><xsl:value-of select="IBAN"/></td></tr>
        </xsl:for-each>
      </table>
    </xsl:if>
    <xsl:if test="Allegati">
      <h2>Allegati</h2>
      <ul>
        <xsl:for-each select="Allegati">
          <li><xsl:value-of select="NomeAttachment"/><xsl:if test="DescrizioneAttachment"> - <xsl:value-of select="DescrizioneAttachment"/></xsl:if></li>
        </xsl:for-each>
      </ul>
    </xsl:if>
  </xsl:template>
</xsl:stylesheet>
