/* Stand-in for the game's native connector (UnityConnector), which can't be had: the three calls
 * that ConfigPlugin imports, done with OpenSSL's libcrypto under this stand-in's own placeholder
 * key and IV. Each writes its output length as a 32-bit int and returns 0 on success. */
#include <stdlib.h>
#include <string.h>
#include <openssl/evp.h>

static const unsigned char KEY[32] = "REPLACE_WITH_CONNECTOR_AES_KEY_!";
static const unsigned char IV[16] = "REPLACE_WITH_IV!";

/* AES-256-CBC with PKCS#7 padding; enc is 1 to encrypt, 0 to decrypt */
static int crypt_aes (int enc, const unsigned char *in, unsigned int in_length, unsigned char *out, int *out_length)
{
	EVP_CIPHER_CTX *ctx = EVP_CIPHER_CTX_new ();
	int length = 0, final_length = 0;
	int ok = ctx != NULL
		&& EVP_CipherInit_ex (ctx, EVP_aes_256_cbc (), NULL, KEY, IV, enc)
		&& EVP_CipherUpdate (ctx, out, &length, in, (int)in_length)
		&& EVP_CipherFinal_ex (ctx, out + length, &final_length);
	EVP_CIPHER_CTX_free (ctx);
	*out_length = ok ? length + final_length : 0;
	return ok ? 0 : 1;
}

int encrypt_auth_data (const unsigned char *plain, unsigned int plain_length, unsigned char *encrypted, int *encrypted_length)
{
	return crypt_aes (1, plain, plain_length, encrypted, encrypted_length);
}

/* decrypts into a buffer of its own, so that no more than the input length reaches the output */
int decrypt_auth_data (const unsigned char *encrypted, unsigned int encrypted_length, unsigned char *plain, int *plain_length)
{
	unsigned char *buffer = malloc (encrypted_length + EVP_MAX_BLOCK_LENGTH);
	int result = buffer == NULL ? 1 : crypt_aes (0, encrypted, encrypted_length, buffer, plain_length);
	if (result == 0) {
		memcpy (plain, buffer, *plain_length);
	} else {
		*plain_length = 0;
	}
	free (buffer);
	return result;
}

/* SHA-256 of the bytes: 32 bytes */
int hash_password (const unsigned char *plain, unsigned int plain_length, unsigned char *hash, int *hash_length)
{
	unsigned int length = 0;
	int ok = EVP_Digest (plain, plain_length, hash, &length, EVP_sha256 (), NULL);
	*hash_length = ok ? (int)length : 0;
	return ok ? 0 : 1;
}
