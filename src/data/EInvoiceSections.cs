namespace Velnerio.data;

// The e-invoice sections that EInvoicePayload holds; nothing in the program fills them yet.
public class ExpDtls { }
public class PartyDtls { }
public class ValDtls { }
public class RefDtls { }
public class PayDtls { }
public class EwbDtls { }
public class ItemE { }
